using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyvanor {
  /// <summary>
  /// Reads the index.xml of a VS4X package: a root element with the title, holding the sheets; each
  /// unit an element named by its type, its fields as attributes and its children as elements.
  /// </summary>
  public class Adapter {
    public VStory4 Story { get; private set; }

    /// <summary>
    /// Turns the XML into the dictionaries that VStory4.Parse reads.
    /// </summary>
    public bool LoadXml(string content) {
      var hash = ToHash(XElement.Parse(content));
      hash["sheets"] = hash[Unit.UNITS_KEY];

      Story = VStory4.Parse(hash);
      return Story != null;
    }

    static Dictionary<string, object> ToHash(XElement element) {
      var hash = new Dictionary<string, object>();
      foreach(var a in element.Attributes())
        hash[a.Name.LocalName] = a.Value;
      hash[Unit.TYPE_KEY] = element.Name.LocalName;

      var units = new List<object>();
      foreach(var e in element.Elements())
        units.Add(ToHash(e));
      hash[Unit.UNITS_KEY] = units;
      return hash;
    }
  }
}
