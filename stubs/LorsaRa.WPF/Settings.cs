// Stands in for the parts of the LorsaRa.Common.Text and LorsaRa.UserSettings libraries that need WPF or System.Configuration, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Common.Text
{
  using System;
  using System.Configuration;

  /// <summary>
  /// Gives each setting's value as a variable of the same name.
  /// </summary>
  public class SettingsVariableValueProvider : IVariableValueProvider
  {
    private readonly ApplicationSettingsBase _settings;

    public SettingsVariableValueProvider(ApplicationSettingsBase settings)
    {
      this._settings = settings;
    }

    public bool TryGetValue(string name, out string value)
    {
      value = null;
      if (this._settings.Properties[name] == null)
        return false;
      value = Convert.ToString(this._settings[name]);
      return true;
    }
  }
}

namespace LorsaRa.UserSettings
{
  using System.Windows;

  public static class Helper
  {
    /// <summary>
    /// The path under which a control's user settings are kept.
    /// </summary>
    public static readonly DependencyProperty ControlPathProperty =
      DependencyProperty.RegisterAttached("ControlPath", typeof(string), typeof(Helper));

    public static void SetControlPath(DependencyObject element, string path)
    {
      element.SetValue(ControlPathProperty, path);
    }
  }
}
