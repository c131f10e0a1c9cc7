/*
 * A WPF control that keeps a selection of products drawn from a data source filter and lets the
 * user confirm or view it. Assigning DataSourceFilter subscribes the control to that filter's
 * property changes. Each time the filter stops loading items, the selection is reset to its first
 * item. The Select and View commands are both enabled only while the selection is non-empty:
 * Select raises SelectedProductsConfirmed, and View opens a detail editor for a product through
 * the hosting NavigationService.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.UI.WPF;
using System.Collections.ObjectModel;
using LorsaRa.Common.PropertyDefinitions;
using System.Windows.Navigation;

namespace LorsaRa.Products.WPF.Catalog
{
  /// <summary>
  /// Represents a product catalog.
  /// </summary>
  public class ProductCatalog : Control
  {
    /// <summary>
    /// Backing delegate for the custom add and remove accessors of SelectedProductsConfirmed; it is
    /// null while nobody is subscribed.
    /// </summary>
    private EventHandler<EventArgs> _selectedProductsConfirmedEventHandler;
    private ObservableCollectionEx<Product> _selectedProducts;
    /// <summary>
    /// Changing this property runs OnDataSourceFilterChanged, which moves the PropertyChanged
    /// subscription from the old filter to the new one.
    /// </summary>
    public static DependencyProperty DataSourceFilterProperty =
      DependencyProperty.Register(
        "DataSourceFilter",
        typeof(IDataSourceFilter<Product, Product>),
        typeof(ProductCatalog),
          new PropertyMetadata(OnDataSourceFilterChanged));

    public static readonly DependencyProperty ProductPropertiesProperty =
      DependencyProperty.Register("ProductProperties", typeof(ObservableCollection<IProperty>), typeof(ProductCatalog));

    static ProductCatalog()
    {
      // Makes the theme style keyed on ProductCatalog, rather than the Control default, supply
      // this control's template.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductCatalog), new FrameworkPropertyMetadata(typeof(ProductCatalog)));
    }

    public ProductCatalog()
    {
      this._selectedProducts = new ObservableCollectionEx<Product>();
      this.ProductProperties = new ObservableCollection<IProperty>();
      // The list is set per instance in the constructor, so each catalog gets its own list,
      // starting with only the name property.
      this.ProductProperties.Add(ItemWithNameDescription<Product>.NameProperty);
      
      // Both bindings share OnCanSelect, so Select and View are disabled together when nothing is
      // selected.
      this.CommandBindings.Add(new CommandBinding(
        CommandHelper.SelectCommand,
        this.OnSelect,
        this.OnCanSelect));
      this.CommandBindings.Add(new CommandBinding(
        CommandHelper.ViewCommand,
        this.OnView,
        this.OnCanSelect));
    }

    /// <summary>
    /// Occurs when the selection has been confirmed.
    /// </summary>
    public event EventHandler<EventArgs> SelectedProductsConfirmed
    {
      add { this._selectedProductsConfirmedEventHandler += value; }
      remove { this._selectedProductsConfirmedEventHandler -= value; }
    }

    /// <summary>
    /// Gets or sets the data source filter.
    /// </summary>
    public IDataSourceFilter<Product, Product> DataSourceFilter
    {
      get { return this.GetValue(DataSourceFilterProperty) as IDataSourceFilter<Product, Product>; }
      set { this.SetValue(DataSourceFilterProperty, value); }
    }

    /// <summary>
    /// Gets the selected products.
    /// </summary>
    public ObservableCollectionEx<Product> SelectedProducts
    {
      get { return this._selectedProducts; }
    }

    /// <summary>
    /// Gets or sets the list of product properties.
    /// </summary>
    public ObservableCollection<IProperty> ProductProperties
    {
      get { return (ObservableCollection<IProperty>)this.GetValue(ProductPropertiesProperty); }
      set { this.SetValue(ProductPropertiesProperty, value); }
    }

    public void ConfirmSelectedProducts()
    {
      // Skipped when no handler is attached, since the backing field is then null.
      if (this._selectedProductsConfirmedEventHandler != null)
        this._selectedProductsConfirmedEventHandler(this, EventArgs.Empty);
    }

    private void OnCanSelect(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.SelectedProducts.Count > 0;
      e.Handled = true;
    }

    private void OnSelect(object sender, ExecutedRoutedEventArgs e)
    {
      this.ConfirmSelectedProducts();
      e.Handled = true;
    }

    private void CanNavigateTo(CanExecuteRoutedEventArgs e)
    {
      var product =
        e.Parameter as Product;
      e.Handled = true;
      e.CanExecute = product != null;
    }

    private void NavigateTo(ExecutedRoutedEventArgs e)
    {
      e.Handled = true;

      // Returns null when the control is not inside a navigation host such as a Frame or
      // NavigationWindow; the command is then marked handled but does nothing.
      var navigationService = NavigationService.GetNavigationService(this);
      if (navigationService == null)
        return;

      var product =
        e.Parameter as Product;
      if (product == null)
      {
        // Without a Product parameter the first selected product is used; First does not fail here
        // because the View command is enabled only when the selection has at least one item.
        product = this.SelectedProducts.First();
        if (product == null)
          return;
      }

      var productEditor =
        new ValueControl
        {
          Value = product,
          IsReadOnlyValueAccess = true,
          IsReadOnly = false,
          IsReadOnlyValue = false,
          IsDetail = true,
        };

      var tuple = LorsaRa.UI.WPF.Helper.NavigateTo(
        navigationService,
        product,
        productEditor,
        headerTemplate: Helper.HeaderTemplate);

      // Copies the catalog's display-quality and qualities context attached values onto the second
      // item returned by NavigateTo, so the opened editor uses the same context as the catalog.
      QualifiedValueEditor.SetContextToDisplayQuality(tuple.Item2, QualifiedValueEditor.GetContextToDisplayQuality(this));
      QualifiedValueEditor.SetContextToQualities(tuple.Item2, QualifiedValueEditor.GetContextToQualities(this));
    }

    private void OnView(object sender, ExecutedRoutedEventArgs e)
    {
      NavigateTo(e);
    }

    /// <summary>
    /// Handles the PropertyChanged event of the DataSourceFilter component.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void OnDataSourceFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only the change of IsLoadingItems to false matters, and after it the selection is rebuilt.
      // For example, a load yielding three items leaves just the first one selected, while an
      // empty load leaves the selection empty and so disables Select and View.
      if (e.PropertyName == "IsLoadingItems")
        if (!this.DataSourceFilter.IsLoadingItems)
        {
          this.SelectedProducts.Clear();
          if (!this.DataSourceFilter.Items.IsNullOrEmpty())
            this.SelectedProducts.Add(this.DataSourceFilter.Items.First());
        }
    }

    /// <summary>
    /// Called when the DataSourceFilter property has changed.
    /// </summary>
    /// <param name="d">The <see cref="DependencyObject"/> on which the property has changed value.</param>
    /// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
    private static void OnDataSourceFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var catalog = d as ProductCatalog;
      // The old filter is unsubscribed first so that a replaced filter no longer rewrites this
      // catalog's selection; a null value on either side is skipped by the type checks.
      if (e.OldValue is IDataSourceFilter<Product, Product>)
      {
        var notifyPropertyChangedFilter =
          e.OldValue as IDataSourceFilter<Product, Product>;
        notifyPropertyChangedFilter.PropertyChanged -=
          catalog.OnDataSourceFilterPropertyChanged;
      }
      if (e.NewValue is IDataSourceFilter<Product, Product>)
      {
        var notifyPropertyChangedFilter =
          e.NewValue as IDataSourceFilter<Product, Product>;
        notifyPropertyChangedFilter.PropertyChanged +=
          catalog.OnDataSourceFilterPropertyChanged;
      }
    }
  }
}
