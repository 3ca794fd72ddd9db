using UnityEngine;

public enum PrefsKey
{
    FullWebViewUrl,
    TmplFileName,
}

/// <summary>
/// Preferences kept in PlayerPrefs under the name of their key.
/// </summary>
public abstract class AbstractVLPrefs
{
    protected static string LoadString(PrefsKey key, string defaultValue)
    {
        return PlayerPrefs.GetString(key.ToString(), defaultValue);
    }

    protected static void Save(PrefsKey key, string value)
    {
        PlayerPrefs.SetString(key.ToString(), value);
        PlayerPrefs.Save();
    }
}
