/*
 * Instance creates one DataEncryptor on first use. The key, IV and MAC key all come from Derive
 * over fixed seed strings, so every instance holds the same bytes and text encrypted in one run
 * decrypts in another. Decrypt splits off the tag and checks it before any decryption.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encodes the save text: AES (CBC, PKCS7) with a fixed key and IV, followed by a 16-byte HMAC tag,
/// as Base64. Decrypt throws on any text that Encrypt did not make.
/// </summary>
public class DataEncryptor
{
    private const int TAG_SIZE = 16;

    private static DataEncryptor _instance;

    /// <summary>
    /// Derive returns a 32-byte SHA-256 hash, so AES runs with a 256-bit key.
    /// </summary>
    private readonly byte[] mKey = Derive("LPIS.save.key");
    /// <summary>
    /// The IV takes the first 16 of those 32 bytes, which is the AES block size.
    /// </summary>
    private readonly byte[] mIV = Derive("LPIS.save.iv").AsSpan(0, 16).ToArray();
    private readonly byte[] mMacKey = Derive("LPIS.save.mac");

    public static DataEncryptor Instance
    {
        get
        {
            if (_instance == null)
                _instance = new DataEncryptor();

            return _instance;
        }
    }

    static byte[] Derive(string seed)
    {
        return SHA256.HashData(Encoding.UTF8.GetBytes(seed));
    }

    public string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = mKey;
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), mIV);
            // A 10-byte text pads to 16 cipher bytes; adding 16 tag bytes gives 32, which Base64
            // writes as 44 characters.
            byte[] result = new byte[cipher.Length + TAG_SIZE];
            cipher.CopyTo(result, 0);
            // Only the first 16 of the 32 HMAC-SHA256 bytes are kept.
            Array.Copy(HMACSHA256.HashData(mMacKey, cipher), 0, result, cipher.Length, TAG_SIZE);
            return Convert.ToBase64String(result);
        }
    }

    public string Decrypt(string text)
    {
        // Text that is not valid Base64 throws FormatException here.
        byte[] data = Convert.FromBase64String(text);
        if (data.Length <= TAG_SIZE)
            throw new CryptographicException("Not an encrypted save.");

        byte[] cipher = data.AsSpan(0, data.Length - TAG_SIZE).ToArray();
        byte[] tag = HMACSHA256.HashData(mMacKey, cipher);
        // The recomputed tag is cut to 16 bytes to match the stored one, and the comparison takes
        // the same time wherever the bytes differ.
        if (CryptographicOperations.FixedTimeEquals(tag.AsSpan(0, TAG_SIZE), data.AsSpan(cipher.Length)) == false)
            throw new CryptographicException("Not an encrypted save.");

        using (Aes aes = Aes.Create())
        {
            aes.Key = mKey;
            return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, mIV));
        }
    }
}
