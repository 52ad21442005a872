using System;

/// <summary>
/// An int kept masked in memory: stored XOR a random key that is drawn anew on every assignment.
/// Converts implicitly to and from int, so arithmetic and comparisons work on the plain value.
/// </summary>
public struct SecureInt
{
    private int mKey;
    private int mMasked;

    public SecureInt(int value)
    {
        mKey = Random.Shared.Next();
        mMasked = value ^ mKey;
    }

    public static implicit operator SecureInt(int value)
    {
        return new SecureInt(value);
    }

    public static implicit operator int(SecureInt value)
    {
        return value.mMasked ^ value.mKey;
    }

    public override string ToString()
    {
        return ((int)this).ToString();
    }

    public string ToString(string format)
    {
        return ((int)this).ToString(format);
    }
}
