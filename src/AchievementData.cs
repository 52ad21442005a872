/*
 * Holds one achievement's key alongside its SecureInt value.
 */
using UnityEngine;

public class AchievementData
{
    public string Key;
    public SecureInt Value;

    public AchievementData(string key, SecureInt value)
    {
        Key = key;
        Value = value;
    }
}
