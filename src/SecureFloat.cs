using System;

/// <summary>
/// A float kept masked in memory: its bits are stored XOR a random key that is drawn anew on every
/// assignment. Converts implicitly to and from float.
/// </summary>
public struct SecureFloat
{
    private int mKey;
    private int mMasked;

    public SecureFloat(float value)
    {
        mKey = Random.Shared.Next();
        mMasked = BitConverter.SingleToInt32Bits(value) ^ mKey;
    }

    public static implicit operator SecureFloat(float value)
    {
        return new SecureFloat(value);
    }

    public static implicit operator float(SecureFloat value)
    {
        return BitConverter.Int32BitsToSingle(value.mMasked ^ value.mKey);
    }

    public override string ToString()
    {
        return ((float)this).ToString();
    }

    public string ToString(string format)
    {
        return ((float)this).ToString(format);
    }
}
