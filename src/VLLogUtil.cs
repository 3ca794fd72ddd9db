public static class VLLogUtil
{
    /// <summary>
    /// Writes the parts, joined, to Unity's log.
    /// </summary>
    public static void Log(params object[] messages)
    {
        UnityEngine.Debug.Log(string.Concat(messages));
    }
}
