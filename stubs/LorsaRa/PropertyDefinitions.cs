// Stands in for the LorsaRa.Common.PropertyDefinitions library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Common.PropertyDefinitions
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;

  public interface IProperty
  {
    string Name { get; }

    object GetValue(object item);
  }

  public class Property<TItem> : IProperty
  {
    private readonly Func<TItem, object> _getter;

    public Property(string name, Func<TItem, object> getter)
    {
      this.Name = name;
      this._getter = getter;
    }

    public string Name { get; private set; }

    /// <summary>
    /// An item of another type has no value for this property.
    /// </summary>
    public object GetValue(object item)
    {
      return item is TItem ? this._getter((TItem)item) : null;
    }
  }

  public interface IPropertyProvider
  {
    IEnumerable<IProperty> GetProperties(object item);
  }

  /// <summary>
  /// Gives the public static <see cref="IProperty"/> fields that the item's type and its base types
  /// declare.
  /// </summary>
  public class AvailablePropertiesProvider : IPropertyProvider
  {
    public static readonly AvailablePropertiesProvider Instance = new AvailablePropertiesProvider();

    public IEnumerable<IProperty> GetProperties(object item)
    {
      return item.GetType()
        .GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
        .Where(f => typeof(IProperty).IsAssignableFrom(f.FieldType))
        .Select(f => (IProperty)f.GetValue(null))
        .ToList();
    }
  }
}
