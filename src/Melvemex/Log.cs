/*
 * A process-wide log with an info queue and an error queue, each guarded by its own lock. Setting
 * Error also passes the message to Info. Reading Info drains its queue into one newline-joined
 * string; reading Error leaves its queue as it is.
 */
using System;
using System.Collections.Generic;

namespace Melvemex {
  public class Log {
    static Log _Instance = new Log();
    private int LOG_LIMIT = 32;

    Queue<string> _Infos = new Queue<string>();
    public string Info {
      get { 
        lock(_Infos) {
          var l = string.Join("\n", _Infos.ToArray());
          _Infos.Clear();

          return l;
        }
      }
      set {
        lock(_Infos) {
          // Null or empty messages are ignored.
          if(string.IsNullOrEmpty(value))
            return;

          _Infos.Enqueue(value + System.Environment.NewLine);
          // Only the newest 32 entries are kept; the oldest are dropped first.
          while(_Infos.Count > LOG_LIMIT)
            _Infos.Dequeue();
        }
      } 
    }

    Queue<string> _Errors = new Queue<string>();
    public string Error {
      get { 
        lock(_Errors) {
          var l = string.Join("\n", _Errors.ToArray());

          return l;
        }
      }
      set {
        lock(_Errors) {
          _Errors.Enqueue(value + System.Environment.NewLine);
          Info = value;
        }
      } 
    }

    private Log() {}

    static Log() {}

    public static Log Singleton() {
      return _Instance;
    }
  }
}
