using UnityEngine;

/// <summary>
/// Calls into the game's Android plug-in.
/// </summary>
public static class VLAndroidPlugin
{
    public static class Remarketing
    {
        private const string CLASS_NAME = "vl.plugin.RemarketingPlugin";

        /// <summary>
        /// Hands the tag's JSON to the plug-in.
        /// </summary>
        public static void Call(string json)
        {
            var plugin = new AndroidJavaClass(CLASS_NAME);
            plugin.CallStatic("call", json);
        }
    }
}
