using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.UI.WPF;
using System.Globalization;
using System.Windows.Documents;
using LorsaRa.Common.WPF.Converters;

namespace LorsaRa.Products.WPF
{
  /// <summary>
  /// Represents a control for editing a product.
  /// </summary>
  public class ProductEditor : Control
  {
    /// <summary>
    /// Identifies the <see cref="Product"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ProductProperty =
      DependencyProperty.Register(
        "Product",
        typeof(Product),
        typeof(ProductEditor));

    /// <summary>
    /// Identifies the <see cref="IsReadOnly"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty =
      LorsaRa.UI.WPF.Helper.IsReadOnlyProperty.AddOwner(typeof(ProductEditor));

    /// <summary>
    /// Identifies the <see cref="ProductEditor.PropertyProvider"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty PropertyProviderProperty =
      DependencyProperty.Register(
        "PropertyProvider",
        typeof(IPropertyProvider),
        typeof(ProductEditor),
        new FrameworkPropertyMetadata(AvailablePropertiesProvider.Instance));

    /// <summary>
    /// Identifies the <see cref="ProductHeaderTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ProductHeaderTemplateProperty =
      DependencyProperty.Register(
        "ProductHeaderTemplate",
        typeof(DataTemplate),
        typeof(ProductEditor));

    static ProductEditor()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductEditor), new FrameworkPropertyMetadata(typeof(ProductEditor)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProductEditor"/> class.
    /// </summary>
    public ProductEditor()
    {
    }

    /// <summary>
    /// Gets or sets the <see cref="Product"/> for which properties will be edited.
    /// </summary>
    public Product Product
    {
      get { return (Product)this.GetValue(ProductProperty); }
      set { this.SetValue(ProductProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the editor is read-only.
    /// </summary>
    public bool IsReadOnly
    {
      get { return (bool)this.GetValue(IsReadOnlyProperty); }
      set { this.SetValue(IsReadOnlyProperty, value); }
    }

    /// <summary>
    /// Gets or sets the product header template.
    /// </summary>
    public DataTemplate ProductHeaderTemplate
    {
      get { return (DataTemplate)this.GetValue(ProductHeaderTemplateProperty); }
      set { this.SetValue(ProductHeaderTemplateProperty, value); }
    }

    /// <summary>
    /// Gets or sets the <see cref="IPropertyProvider"/> instance to use for providing properties to the control.
    /// </summary>
    public IPropertyProvider PropertyProvider
    {
      get { return this.GetValue(PropertyProviderProperty) as IPropertyProvider; }
      set { this.SetValue(PropertyProviderProperty, value); }
    }

    public class PropertiesFilter : IValueConverter
    {
      public static readonly PropertiesFilter Instance = new PropertiesFilter();

      /// <summary>
      /// Name, type, appearances and specification are taken out of the generic property list; the
      /// editor template presumably shows them separately.
      /// </summary>
      private static IEnumerable<IProperty> _filteredProperties = new IProperty[] { ItemWithNameDescription<Product>.NameProperty, Product.TypeProperty, Product.AppearancesProperty, Product.SpecificationProperty };

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // Expects an IProperty sequence; any other value makes Except throw.
        var properties = value as IEnumerable<IProperty>;
        return properties.Except(_filteredProperties);
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }

      public IEnumerable<IProperty> FilteredProperties
      { get { return _filteredProperties; } }

    }

    public class MultiCultureNamedUriToHyperlinkConverter : IValueConverter
    {
      public static readonly MultiCultureNamedUriToHyperlinkConverter Instance = new MultiCultureNamedUriToHyperlinkConverter();

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // Shows a link only for the current culture's entry, and only when its URI is an absolute
        // file path; otherwise nothing is shown.
        var nsuri = value as IMultiCulture<INamedUri>;
        if (nsuri == null || nsuri.Current == null)
          return null;

        var uri = nsuri.Current.Uri.Value;
        if (uri.IsAbsoluteUri && uri.IsFile)
        {
          return
            new HyperlinkEx(new Run(nsuri.Current.Name))
            {
              NavigateUri = uri
            };
        }

        return null;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }
    }
  }
}
