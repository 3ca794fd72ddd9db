// Stand-in for the MiniJSON-style helper Util.MiniJson: hands on to System.Text.Json. Objects
// become Dictionary<string, object>, arrays List<object>, numbers long or double.
using System.Collections.Generic;
using System.Text.Json;

namespace Util {
  public static class MiniJson {
    public static object Deserialize(string json) {
      // A null string throws here, while MiniJSON returns null for it.
      using(var document = JsonDocument.Parse(json))
        return ToObject(document.RootElement);
    }

    public static string Serialize(object value) {
      return JsonSerializer.Serialize(value);
    }

    static object ToObject(JsonElement element) {
      switch(element.ValueKind) {
        case JsonValueKind.Object:
          var hash = new Dictionary<string, object>();
          foreach(var property in element.EnumerateObject())
            hash[property.Name] = ToObject(property.Value);
          return hash;
        case JsonValueKind.Array:
          var list = new List<object>();
          foreach(var item in element.EnumerateArray())
            list.Add(ToObject(item));
          return list;
        case JsonValueKind.String:
          return element.GetString();
        case JsonValueKind.Number:
          long number;
          return element.TryGetInt64(out number) ? number : element.GetDouble();
        case JsonValueKind.True:
          return true;
        case JsonValueKind.False:
          return false;
        default:
          return null;
      }
    }
  }
}
