// Stands in for the LorsaRa.Common.Collections library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Common.Collections
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Resources;

  public class ObservableCollectionEx<T> : ObservableCollection<T>
  {
  }

  public static class Helper
  {
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
    {
      return items == null || !items.Any();
    }

    public static T FirstOrDefault<T>(IEnumerable items, T defaultValue)
    {
      if (items != null)
        foreach (var item in items)
          return (T)item;
      return defaultValue;
    }
  }

  /// <summary>
  /// A value looked up by its name in the resources of the subclass's resource manager.
  /// </summary>
  public abstract class ResourceValueBase<T>
  {
    protected ResourceValueBase(string name)
    {
      this.Name = name;
    }

    public string Name { get; private set; }

    public T Value
    {
      get { return (T)this.ResourceManager.GetObject(this.Name); }
    }

    protected abstract ResourceManager ResourceManager { get; }

    public abstract class Activator
    {
      public ResourceValueBase<T> CreateObject(string name)
      {
        return this.DoCreateObject(name);
      }

      protected abstract ResourceValueBase<T> DoCreateObject(string name);
    }
  }
}
