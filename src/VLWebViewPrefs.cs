/// <summary>
/// Exposes two static string preferences, each read via the base LoadString with string.Empty as
/// fallback and written via Save.
/// </summary>
internal class VLWebViewPrefs : AbstractVLPrefs
{
    /// <summary>
    /// The private constructor stops outside code from creating instances, so callers use the
    /// static properties.
    /// </summary>
    private VLWebViewPrefs()
    {
    }

    public static string FullWebViewUrl
    {
        get => LoadString(PrefsKey.FullWebViewUrl, string.Empty);
        set => Save(PrefsKey.FullWebViewUrl, value);
    }

    public static string TmplFileName
    {
        get => LoadString(PrefsKey.TmplFileName, string.Empty);
        set => Save(PrefsKey.TmplFileName, value);
    }
}
