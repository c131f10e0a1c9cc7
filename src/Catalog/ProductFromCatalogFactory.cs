/*
 * Builds a picker window whose content is a ProductCatalog over the given data source and
 * condition, plus a DeepClone check box bound to this factory. The base class receives
 * GetProductFromCatalog and CanGetProductFromCatalog as delegates. Both find the catalog inside
 * the content, and the catalog's Tag leads back to the factory for its DeepClone setting. The
 * picked product is returned as a deep or shallow copy, and picking is allowed only when exactly
 * one product is selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using LorsaRa.Common;
using LorsaRa.Data;
using LorsaRa.UI.WPF;

namespace LorsaRa.Products.WPF.Catalog
{
  public class ProductFromCatalogFactory : UIFactory<FrameworkElement, Product>
  {
    private bool _deepClone;
    private IDataSource _dataSource;
    private Common.Conditions.ICondition<Product> _condition;
    public ProductFromCatalogFactory(IDataSource dataSource, Common.Conditions.ICondition<Product> condition)
      : base(Properties.Resources.ProductFromCatalogFactory, GetProductFromCatalog, CanGetProductFromCatalog)
    {
      this.WindowTitle = Properties.Resources.ProductFromCatalogFactory;
      ValidationHelper.ValidateNonNullArgument(dataSource, "dataSource");
      this._dataSource = dataSource;
      this._condition = condition;
      // Deep cloning is the default until the user clears the check box.
      this._deepClone = true;
      this.WindowSizeToContent = SizeToContent.WidthAndHeight;
    }

    public bool DeepClone
    {
      get { return this._deepClone; }
      set
      {
        this.SetValue("DeepClone", (value != this._deepClone), value, this._deepClone, () => { this._deepClone = value; });
      }
    }

    protected override FrameworkElement CreateContent()
    {
      var panel = new DockPanel { Margin = new Thickness(5, 5, 5, 0), LastChildFill = true };
      var catalog = new ProductCatalog();
      UserSettings.Helper.SetControlPath(catalog, "ProductFromCatalogFactory");
      // The static delegates reach this factory's DeepClone value through the Tag.
      catalog.Tag = this;
      catalog.DataSourceFilter =
        new DataSourceFilter<Product> { DataSource = this._dataSource, Condition = this._condition, AutoLoadItems = true };
      catalog.SelectedProductsConfirmed += this.OnProductCatalogSelectedProductsConfirmed;
      var cloneCheckBox =
        new CheckBox
        {
          Content = "DeepClone", 
          HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
          Margin = new Thickness(0, 2, 0, 0), 
        };
      cloneCheckBox.SetBinding(
        CheckBox.IsCheckedProperty,
        new Binding("DeepClone") { Source = this, Mode = BindingMode.TwoWay });

      // The catalog is added last so that, with LastChildFill set, it takes all the space left
      // above the check box docked at the bottom.
      DockPanel.SetDock(cloneCheckBox, Dock.Bottom);
      DockPanel.SetDock(catalog, Dock.Top);
      panel.Children.Add(cloneCheckBox);
      panel.Children.Add(catalog);
      return panel;
    }

    private static Product GetProductFromCatalog(FrameworkElement control)
    {
      var catalog = LorsaRa.UI.WPF.Helper.FindChild<ProductCatalog>(control);
      var factory = catalog.Tag as ProductFromCatalogFactory;
      var product =
        catalog.SelectedProducts.First();
      if (factory.DeepClone)
        product = product.DeepClone();
      else
        product = product.Clone();
      if (product.Specification != null)
        product.Specification.Set(product, null, null);
      return product;
    }

    private static bool CanGetProductFromCatalog(FrameworkElement control)
    {
      var catalog = LorsaRa.UI.WPF.Helper.FindChild<ProductCatalog>(control);
      // Zero or several selected products both disable picking, which lets GetProductFromCatalog
      // call First without an empty selection.
      return catalog.SelectedProducts.Count == 1;
    }

    private void OnProductCatalogSelectedProductsConfirmed(object sender, EventArgs e)
    {
      var productPicker = sender as ProductCatalog;
      // The handler is removed before the command runs. If SelectCommand then reaches the
      // catalog's own Select binding and confirms again, this handler is not re-entered.
      productPicker.SelectedProductsConfirmed -= this.OnProductCatalogSelectedProductsConfirmed;
      CommandHelper.SelectCommand.Execute(null, productPicker);
    }
  }
}
