// Stands in for the LorsaRa.Common.Text library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Common.Text
{
  using System.Collections.Generic;
  using System.Text.RegularExpressions;

  public interface IVariableValueProvider
  {
    bool TryGetValue(string name, out string value);
  }

  /// <summary>
  /// Replaces the variables written as $(Name) in strings by the values of the registered providers.
  /// </summary>
  public static class Helper
  {
    private static readonly List<IVariableValueProvider> _providers = new List<IVariableValueProvider>();
    private static readonly Regex _variable = new Regex(@"\$\((\w+)\)");

    public static void Register(IVariableValueProvider provider)
    {
      _providers.Add(provider);
    }

    /// <summary>
    /// A variable that no provider knows stays as it is; values other than strings pass unchanged.
    /// </summary>
    public static object ReplaceVariables(object value)
    {
      var text = value as string;
      if (text == null)
        return value;
      return _variable.Replace(text, match =>
      {
        string replacement;
        foreach (var provider in _providers)
          if (provider.TryGetValue(match.Groups[1].Value, out replacement))
            return replacement;
        return match.Value;
      });
    }
  }
}
