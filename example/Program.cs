/*
 * Builds a WPF window whose page lets a group editor on the left narrow the products listed by a
 * filter in the middle, beside a catalogue on the right, all fed by one in-memory data source. The
 * filter's Condition is bound to the editor's Condition, so picking a group drives the filter.
 * When a selection is confirmed, the handler builds a regulator condition from the selected
 * product's specification and asks a factory for a matching product from the same source. The name
 * of that product is then shown at the bottom.
 */
namespace LorsaRa.Products.WPF.Example
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Navigation;

  using LorsaRa.Common;
  using LorsaRa.Data;
  using LorsaRa.Products.WPF.Catalog;
  using LorsaRa.Products.WPF.Conditions;

  /// <summary>
  /// Sets the library's controls going over a few groups and products held in memory.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// WPF needs the UI thread to be single-threaded apartment.
    /// </summary>
    [STAThread]
    public static void Main()
    {
      var application = new Application();
      // The dictionary is merged before Run, so its resources exist when the Startup handler
      // builds the page.
      application.Resources.MergedDictionaries.Add(
        new ResourceDictionary { Source = new Uri("/LorsaRa.Products.WPF;component/GenericResourceDictionary.xaml", UriKind.Relative) });
      // The filters load in the background and report on the synchronization context current when
      // they start, which is the dispatcher's once the application runs.
      application.Startup += (sender, e) =>
        new NavigationWindow { Title = new ResourceValue<string>("Catalog").Value, Content = CreatePage(), Width = 1000, Height = 500 }.Show();
      application.Run();
    }

    private static Page CreatePage()
    {
      // Children keep their parameter order, so Children[0] is "Gate valves" and Children[1] is
      // "Ball valves"; as a Group condition, "Valves" matches both valve products through its
      // children.
      var valves = CreateGroup("Valves", CreateGroup("Gate valves"), CreateGroup("Ball valves"));
      var regulators = CreateGroup("Regulators", CreateGroup("Pressure regulators"), CreateGroup("Flow regulators"));
      var dataSource = new MemoryDataSource(
        CreateProduct("Ball valve DN25", "Valve", valves.Children[1]),
        CreateProduct("Gate valve DN50", "Valve", valves.Children[0]),
        CreateProduct("Pressure regulator PR-10", "Regulator", regulators.Children[0]),
        CreateProduct("Pressure regulator PR-16", "Regulator", regulators.Children[0]),
        CreateProduct("Flow regulator FR-2", "Regulator", regulators.Children[1]));

      var groupEditor = new ProductGroupConditionEditor { Groups = new[] { valves, regulators }, Width = 200 };
      var filter =
        new ProductsFilter
        {
          DataSource = dataSource,
          AutoLoadProducts = true,
          FilteredProductsProperties = ProductEditor.PropertiesFilter.Instance.FilteredProperties,
          AddButtonVisibility = Visibility.Visible,
        };
      filter.SetBinding(ProductsFilter.ConditionProperty, new Binding("Condition") { Source = groupEditor });
      var catalog =
        new ProductCatalog
        {
          DataSourceFilter = new DataSourceFilter<Product> { DataSource = dataSource, AutoLoadItems = true },
          Width = 300,
        };
      var copyName = new TextBlock();
      // Add picks, from the catalogue, a copy of a product that may regulate the selected one.
      filter.SelectedProductsConfirmed += (sender, e) =>
      {
        var condition = SpecificationToRegulatorConditionCoverter.CreateCondition(filter.SelectedProduct.Specification);
        var copy = new ProductFromCatalogFactory(dataSource, condition).Create();
        // A null result clears the name left by an earlier pick.
        copyName.Text = copy != null ? copy.Name : string.Empty;
      };

      // LastChildFill is on by default, so the filter, added last, fills what the docked children
      // leave. The bottom text block is added first and takes the full width.
      var panel = new DockPanel();
      DockPanel.SetDock(copyName, Dock.Bottom);
      DockPanel.SetDock(groupEditor, Dock.Left);
      DockPanel.SetDock(catalog, Dock.Right);
      panel.Children.Add(copyName);
      panel.Children.Add(groupEditor);
      panel.Children.Add(catalog);
      panel.Children.Add(filter);
      return new Page { Content = panel };
    }

    private static Group CreateGroup(string name, params Group[] children)
    {
      // The name is stored only under the invariant culture; MultiCulture.Current walks any UI
      // culture's parents down to it.
      var group = new Group { Name = new MultiCulture<string> { { CultureInfo.InvariantCulture, name } } };
      foreach (var child in children)
        group.Children.Add(child);
      return group;
    }

    private static Product CreateProduct(string name, string type, Group group)
    {
      var datasheet = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Datasheet.txt");
      var product =
        new Product
        {
          Name = name,
          Type = type,
          Group = group,
          Specification = new Specification(),
          Appearances = new MultiCulture<INamedUri> { { CultureInfo.InvariantCulture, new NamedUri("Datasheet", new Uri(datasheet)) } },
        };
      product.Specification.Set(product, null, null);
      return product;
    }

    /// <summary>
    /// The filter and the catalogue share this source, so both see the same five products.
    /// </summary>
    private class MemoryDataSource : IDataSource
    {
      private readonly IEnumerable<object> _items;

      public MemoryDataSource(params object[] items)
      {
        this._items = items;
      }

      public IEnumerable<T> GetItems<T>()
      {
        // OfType drops nulls and items of other types, so GetItems<Product> yields all five
        // products and GetItems<Group> yields none.
        return this._items.OfType<T>();
      }
    }
  }
}
