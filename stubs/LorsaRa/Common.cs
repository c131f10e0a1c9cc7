// Stands in for the LorsaRa.Common library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Common
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Runtime.CompilerServices;

  public static class ValidationHelper
  {
    public static void ValidateNonNullArgument(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }

    public static bool IsNull(this object value)
    {
      return value == null;
    }
  }

  public static class ComparisonHelper
  {
    public static IComparer ToComparer<T>(Comparison<T> comparison)
    {
      return Comparer<T>.Create(comparison);
    }
  }

  public interface IMultiCulture<T>
  {
    T Current { get; }
  }

  /// <summary>
  /// Holds a value per culture; <see cref="Current"/> walks from the current UI culture to its
  /// parents, down to the invariant culture.
  /// </summary>
  public class MultiCulture<T> : Dictionary<CultureInfo, T>, IMultiCulture<T>
  {
    public MultiCulture()
    {
    }

    public MultiCulture(IDictionary<CultureInfo, T> values)
      : base(values)
    {
    }

    public T Current
    {
      get
      {
        for (var culture = CultureInfo.CurrentUICulture; ; culture = culture.Parent)
        {
          T value;
          if (this.TryGetValue(culture, out value))
            return value;
          if (culture.Equals(CultureInfo.InvariantCulture))
            return default(T);
        }
      }
    }

    public override string ToString()
    {
      return Convert.ToString(this.Current);
    }
  }

  public interface INamedUri
  {
    string Name { get; }
    StrongBox<Uri> Uri { get; }
  }

  public class NamedUri : INamedUri
  {
    public NamedUri(string name, Uri uri)
    {
      this.Name = name;
      this.Uri = new StrongBox<Uri>(uri);
    }

    public string Name { get; private set; }

    public StrongBox<Uri> Uri { get; private set; }

    public override string ToString()
    {
      return this.Name;
    }
  }
}
