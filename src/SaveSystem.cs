using UnityEngine;

/// <summary>
/// Saved integers, kept in PlayerPrefs.
/// </summary>
public static class SaveSystem
{
    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
}
