/*
 * Static holder for the HeaderTemplate that catalog navigation passes as its header template; the
 * static constructor calls InitPropertyGrid once, before the class is first used.
 */
using System.Windows;
using System.Windows.Markup;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.UI.WPF;

namespace LorsaRa.Products.WPF
{
  /// <summary>
  /// Provides helper methods.
  /// </summary>
  public static class Helper
  {
    public static readonly DataTemplate HeaderTemplate;

    static Helper()
    {
      InitPropertyGrid();
    }

    public static void InitPropertyGrid()
    {
    }
  }
}
