using System;
using System.Collections.Generic;
using System.Globalization;

namespace Cyvanor {
  /// <summary>
  /// The base of every story unit: an ordered tree of children, written to and read from the
  /// dictionaries of a story index.
  /// </summary>
  public class Unit {
    /// <summary>
    /// The key of a unit's type, its class name.
    /// </summary>
    public const string TYPE_KEY = "type";

    /// <summary>
    /// The key of a unit's children.
    /// </summary>
    public const string UNITS_KEY = "units";

    List<Unit> _Units = new List<Unit>();
    Unit _Parent;

    /// <summary>
    /// The children in order.
    /// </summary>
    public List<Unit> Units {
      get { return _Units; }
    }

    public Unit GetParent() {
      return _Parent;
    }

    /// <summary>
    /// Adds a child and makes this unit its parent.
    /// </summary>
    public void UnitsAdd(Unit unit) {
      unit._Parent = this;
      _Units.Add(unit);
    }

    /// <summary>
    /// The first unit of type T below this one, depth first, or null.
    /// </summary>
    public T Search<T>() where T : Unit {
      foreach(var u in _Units) {
        var found = u as T ?? u.Search<T>();
        if(found != null)
          return found;
      }
      return null;
    }

    /// <summary>
    /// A copy of the fields, without children or parent.
    /// </summary>
    protected Unit CloneFields() {
      var copy = (Unit)MemberwiseClone();
      copy._Units = new List<Unit>();
      copy._Parent = null;
      return copy;
    }

    /// <summary>
    /// The unit, its settable properties under lower-case keys and its children in order.
    /// </summary>
    public Dictionary<string, object> ToHash() {
      var hash = new Dictionary<string, object>();
      hash.Add(TYPE_KEY, GetType().Name);
      foreach(var p in GetType().GetProperties()) {
        if(!p.CanWrite)
          continue;
        var value = p.GetValue(this);
        hash.Add(p.Name.ToLowerInvariant(), p.PropertyType.IsEnum ? value.ToString() : value);
      }

      var units = new List<object>();
      foreach(var u in _Units)
        units.Add(u.ToHash());
      hash.Add(UNITS_KEY, units);
      return hash;
    }

    /// <summary>
    /// Builds a unit tree from ToHash's form. Numbers and enums may come as numbers or strings.
    /// </summary>
    public static Unit Parse(Dictionary<string, object> d) {
      var name = d[TYPE_KEY].ToString();
      var type = typeof(Unit).Assembly.GetType(typeof(Unit).Namespace + "." + name);
      if(type == null || !typeof(Unit).IsAssignableFrom(type))
        throw new FormatException("Unknown unit type: " + name);

      var unit = (Unit)Activator.CreateInstance(type);
      foreach(var p in type.GetProperties()) {
        object value;
        if(!p.CanWrite || !d.TryGetValue(p.Name.ToLowerInvariant(), out value) || value == null)
          continue;
        p.SetValue(unit, p.PropertyType.IsEnum ?
          Enum.Parse(p.PropertyType, value.ToString(), true) :
          Convert.ChangeType(value, p.PropertyType, CultureInfo.InvariantCulture));
      }

      object units;
      if(d.TryGetValue(UNITS_KEY, out units) && units is List<object>) {
        foreach(var item in (List<object>)units)
          unit.UnitsAdd(Parse((Dictionary<string, object>)item));
      }
      return unit;
    }
  }
}
