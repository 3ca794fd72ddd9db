// Stand-in for the Unity engine, which is not rebuilt here: only the members that the project's
// code calls. Debug writes to the console, PlayerPrefs keeps its values in memory and
// AndroidJavaClass prints each call that would go to the Android plug-in.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public static class Debug {
    public static void Log(object message) {
      Console.WriteLine(message);
    }
  }

  public static class PlayerPrefs {
    static Dictionary<string, string> _Values = new Dictionary<string, string>();

    public static string GetString(string key, string defaultValue) {
      string value;
      return _Values.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetString(string key, string value) {
      _Values[key] = value;
    }

    /// <summary>
    /// Nothing to write: the values live only as long as the process.
    /// </summary>
    public static void Save() { }
  }

  public class AndroidJavaClass {
    string _ClassName;

    public AndroidJavaClass(string className) {
      _ClassName = className;
    }

    public void CallStatic(string methodName, params object[] args) {
      Console.WriteLine("AndroidJavaClass " + _ClassName + "." + methodName + "(" + string.Join(", ", args) + ")");
    }
  }
}
