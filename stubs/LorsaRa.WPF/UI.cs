// Stands in for the LorsaRa.UI.WPF library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.UI.WPF
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Configuration;
  using System.Diagnostics;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;
  using System.Windows.Documents;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Navigation;

  using LorsaRa.Common.PropertyDefinitions;

  public static class CommandHelper
  {
    public static readonly RoutedUICommand SelectCommand = new RoutedUICommand("Select", "Select", typeof(CommandHelper));
    public static readonly RoutedUICommand ViewCommand = new RoutedUICommand("View", "View", typeof(CommandHelper));
    public static readonly RoutedUICommand AddCommand = new RoutedUICommand("Add", "Add", typeof(CommandHelper));
  }

  public static class Helper
  {
    public static readonly DependencyProperty IsReadOnlyProperty =
      DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(Helper),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// The first descendant of type T in the visual tree, depth first.
    /// </summary>
    public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
    {
      for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
      {
        var child = VisualTreeHelper.GetChild(parent, i);
        var found = child as T ?? FindChild<T>(child);
        if (found != null)
          return found;
      }
      return null;
    }

    /// <summary>
    /// Navigates to a page that shows a header for the value above the content: the value through
    /// the header template, or the value's text without one. Returns the page and its root.
    /// </summary>
    public static Tuple<Page, DockPanel> NavigateTo(NavigationService navigationService, object value, FrameworkElement content, DataTemplate headerTemplate = null)
    {
      var header = headerTemplate != null
        ? (FrameworkElement)new ContentPresenter { Content = value, ContentTemplate = headerTemplate }
        : new TextBlock { Text = Convert.ToString(value) };
      DockPanel.SetDock(header, Dock.Top);
      var root = new DockPanel();
      root.Children.Add(header);
      root.Children.Add(content);
      var page = new Page { Title = Convert.ToString(value), Content = root };
      navigationService.Navigate(page);
      return Tuple.Create(page, root);
    }

    /// <summary>
    /// Saves the settings when the application exits.
    /// </summary>
    public static void RegisterPersistence(ApplicationSettingsBase settings)
    {
      if (Application.Current != null)
        Application.Current.Exit += (sender, e) => settings.Save();
    }

    /// <summary>
    /// Gives a data grid one column per property, the cell showing the property's value for the
    /// row; a collection that notifies its changes is followed.
    /// </summary>
    public static readonly DependencyProperty PropertyColumnsProperty =
      DependencyProperty.RegisterAttached("PropertyColumns", typeof(IEnumerable<IProperty>), typeof(Helper),
        new PropertyMetadata(OnPropertyColumnsChanged));

    /// <summary>
    /// Keeps the selected items of a multi-selector and a list in step both ways.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty =
      DependencyProperty.RegisterAttached("SelectedItems", typeof(IList), typeof(Helper),
        new PropertyMetadata(OnSelectedItemsChanged));

    /// <summary>
    /// Shows an inline, such as a hyperlink that a converter made, as the content of a text block.
    /// </summary>
    public static readonly DependencyProperty InlineProperty =
      DependencyProperty.RegisterAttached("Inline", typeof(Inline), typeof(Helper),
        new PropertyMetadata(OnInlineChanged));

    public static IEnumerable<IProperty> GetPropertyColumns(DependencyObject element)
    {
      return (IEnumerable<IProperty>)element.GetValue(PropertyColumnsProperty);
    }

    public static void SetPropertyColumns(DependencyObject element, IEnumerable<IProperty> value)
    {
      element.SetValue(PropertyColumnsProperty, value);
    }

    public static IList GetSelectedItems(DependencyObject element)
    {
      return (IList)element.GetValue(SelectedItemsProperty);
    }

    public static void SetSelectedItems(DependencyObject element, IList value)
    {
      element.SetValue(SelectedItemsProperty, value);
    }

    public static Inline GetInline(DependencyObject element)
    {
      return (Inline)element.GetValue(InlineProperty);
    }

    public static void SetInline(DependencyObject element, Inline value)
    {
      element.SetValue(InlineProperty, value);
    }

    private static void OnPropertyColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var grid = (DataGrid)d;
      var notifying = e.NewValue as INotifyCollectionChanged;
      if (notifying != null)
      {
        NotifyCollectionChangedEventHandler onChanged = null;
        onChanged = (sender, args) =>
        {
          if (sender == GetPropertyColumns(grid))
            FillColumns(grid);
          else
            ((INotifyCollectionChanged)sender).CollectionChanged -= onChanged;
        };
        notifying.CollectionChanged += onChanged;
      }
      FillColumns(grid);
    }

    private static void FillColumns(DataGrid grid)
    {
      grid.Columns.Clear();
      var properties = GetPropertyColumns(grid);
      if (properties == null)
        return;
      foreach (var property in properties)
      {
        var binding = new MultiBinding { Converter = PropertyValueConverter.Instance };
        binding.Bindings.Add(new Binding { Source = property });
        binding.Bindings.Add(new Binding());
        grid.Columns.Add(new DataGridTextColumn { Header = property.Name, Binding = binding });
      }
    }

    private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var selector = (MultiSelector)d;
      var list = e.NewValue as IList;
      if (list == null)
        return;

      var updating = false;
      SelectionChangedEventHandler onSelectionChanged = null;
      onSelectionChanged = (sender, args) =>
      {
        if (GetSelectedItems(selector) != list)
          selector.SelectionChanged -= onSelectionChanged;
        else if (!updating)
        {
          updating = true;
          foreach (var item in args.RemovedItems)
            list.Remove(item);
          foreach (var item in args.AddedItems)
            list.Add(item);
          updating = false;
        }
      };
      NotifyCollectionChangedEventHandler onListChanged = null;
      onListChanged = (sender, args) =>
      {
        if (GetSelectedItems(selector) != list)
          ((INotifyCollectionChanged)list).CollectionChanged -= onListChanged;
        else if (!updating)
        {
          updating = true;
          selector.SelectedItems.Clear();
          foreach (var item in list)
            if (selector.Items.Contains(item))
              selector.SelectedItems.Add(item);
          updating = false;
        }
      };
      selector.SelectionChanged += onSelectionChanged;
      var notifying = list as INotifyCollectionChanged;
      if (notifying != null)
        notifying.CollectionChanged += onListChanged;
      onListChanged(list, null);
    }

    private static void OnInlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var text = (TextBlock)d;
      text.Inlines.Clear();
      if (e.NewValue != null)
        text.Inlines.Add((Inline)e.NewValue);
    }
  }

  /// <summary>
  /// The value of a property (the first value) for an item (the second), as text where text is
  /// asked for.
  /// </summary>
  public class PropertyValueConverter : IMultiValueConverter
  {
    public static readonly PropertyValueConverter Instance = new PropertyValueConverter();

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      var property = values[0] as IProperty;
      var value = property == null ? null : property.GetValue(values[1]);
      return targetType == typeof(string) ? System.Convert.ToString(value, culture) : value;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// The properties that a property provider (the first value) gives for an item (the second),
  /// passed on through the converter given as parameter.
  /// </summary>
  public class ItemPropertiesConverter : IMultiValueConverter
  {
    public static readonly ItemPropertiesConverter Instance = new ItemPropertiesConverter();

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      var provider = values[0] as IPropertyProvider;
      if (provider == null || values[1] == null)
        return null;
      var properties = provider.GetProperties(values[1]);
      var next = parameter as IValueConverter;
      return next == null ? properties : next.Convert(properties, targetType, null, culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Shows its value through the data template that WPF finds for the value's type.
  /// </summary>
  public class ValueControl : ContentControl
  {
    public static readonly DependencyProperty IsReadOnlyProperty = Helper.IsReadOnlyProperty.AddOwner(typeof(ValueControl));
    public static readonly DependencyProperty IsReadOnlyValueAccessProperty =
      DependencyProperty.Register("IsReadOnlyValueAccess", typeof(bool), typeof(ValueControl));
    public static readonly DependencyProperty IsReadOnlyValueProperty =
      DependencyProperty.Register("IsReadOnlyValue", typeof(bool), typeof(ValueControl));
    public static readonly DependencyProperty IsDetailProperty =
      DependencyProperty.Register("IsDetail", typeof(bool), typeof(ValueControl));

    public object Value
    {
      get { return this.Content; }
      set { this.Content = value; }
    }

    public bool IsReadOnly
    {
      get { return (bool)this.GetValue(IsReadOnlyProperty); }
      set { this.SetValue(IsReadOnlyProperty, value); }
    }

    public bool IsReadOnlyValueAccess
    {
      get { return (bool)this.GetValue(IsReadOnlyValueAccessProperty); }
      set { this.SetValue(IsReadOnlyValueAccessProperty, value); }
    }

    public bool IsReadOnlyValue
    {
      get { return (bool)this.GetValue(IsReadOnlyValueProperty); }
      set { this.SetValue(IsReadOnlyValueProperty, value); }
    }

    public bool IsDetail
    {
      get { return (bool)this.GetValue(IsDetailProperty); }
      set { this.SetValue(IsDetailProperty, value); }
    }
  }

  public static class QualifiedValueEditor
  {
    public static readonly DependencyProperty ContextToDisplayQualityProperty =
      DependencyProperty.RegisterAttached("ContextToDisplayQuality", typeof(object), typeof(QualifiedValueEditor),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
    public static readonly DependencyProperty ContextToQualitiesProperty =
      DependencyProperty.RegisterAttached("ContextToQualities", typeof(object), typeof(QualifiedValueEditor),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static object GetContextToDisplayQuality(DependencyObject element)
    {
      return element.GetValue(ContextToDisplayQualityProperty);
    }

    public static void SetContextToDisplayQuality(DependencyObject element, object value)
    {
      element.SetValue(ContextToDisplayQualityProperty, value);
    }

    public static object GetContextToQualities(DependencyObject element)
    {
      return element.GetValue(ContextToQualitiesProperty);
    }

    public static void SetContextToQualities(DependencyObject element, object value)
    {
      element.SetValue(ContextToQualitiesProperty, value);
    }
  }

  /// <summary>
  /// Creates a value through a control that it shows in a modal window.
  /// </summary>
  public abstract class UIFactory<TControl, TValue> : INotifyPropertyChanged
  {
    private readonly Func<TControl, TValue> _getter;
    private readonly Func<TControl, bool> _canGetter;

    protected UIFactory(string name, Func<TControl, TValue> getter, Func<TControl, bool> canGetter)
    {
      this.Name = name;
      this._getter = getter;
      this._canGetter = canGetter;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string Name { get; private set; }

    public string WindowTitle { get; set; }

    public SizeToContent WindowSizeToContent { get; set; }

    /// <summary>
    /// Shows the created content in a modal window. The Select command executed inside it accepts
    /// when the can-getter allows it, before any handler in the content sees the command; the
    /// getter's value is then returned, and the default when the window is closed otherwise.
    /// </summary>
    public TValue Create()
    {
      var content = this.CreateContent();
      var window = new Window { Title = this.WindowTitle, SizeToContent = this.WindowSizeToContent, Content = content };
      CommandManager.AddPreviewExecutedHandler(window, (sender, e) =>
      {
        if (e.Command == CommandHelper.SelectCommand && this._canGetter(content))
        {
          e.Handled = true;
          window.DialogResult = true;
        }
      });
      return window.ShowDialog() == true ? this._getter(content) : default(TValue);
    }

    protected abstract TControl CreateContent();

    /// <summary>
    /// Runs the setter and raises <see cref="PropertyChanged"/> when the value changed.
    /// </summary>
    protected void SetValue<T>(string propertyName, bool changed, T newValue, T oldValue, Action setter)
    {
      if (!changed)
        return;
      setter();
      var handler = this.PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  /// <summary>
  /// A tree that shows the view of its <see cref="Source"/>, filtered by
  /// <see cref="SourceItemFilter"/>, with a selected item that can be set and bound.
  /// </summary>
  public class TreeViewEx : TreeView
  {
    public static readonly DependencyProperty SourceProperty =
      DependencyProperty.Register("Source", typeof(CollectionViewSource), typeof(TreeViewEx),
        new PropertyMetadata(OnSourceChanged));
    public static new readonly DependencyProperty SelectedItemProperty =
      DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeViewEx),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

    private Predicate<object> _sourceItemFilter;

    public TreeViewEx()
    {
      this.ItemContainerGenerator.StatusChanged += (sender, e) => this.SelectContainer();
    }

    public CollectionViewSource Source
    {
      get { return (CollectionViewSource)this.GetValue(SourceProperty); }
      set { this.SetValue(SourceProperty, value); }
    }

    public Predicate<object> SourceItemFilter
    {
      get { return this._sourceItemFilter; }
      set
      {
        this._sourceItemFilter = value;
        if (this.Source != null && this.Source.View != null)
          this.Source.View.Refresh();
      }
    }

    public new object SelectedItem
    {
      get { return this.GetValue(SelectedItemProperty); }
      set { this.SetValue(SelectedItemProperty, value); }
    }

    protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
    {
      base.OnSelectedItemChanged(e);
      this.SetCurrentValue(SelectedItemProperty, e.NewValue);
    }

    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var tree = (TreeViewEx)d;
      if (e.OldValue != null)
        ((CollectionViewSource)e.OldValue).Filter -= tree.OnSourceFilter;
      if (e.NewValue != null)
        ((CollectionViewSource)e.NewValue).Filter += tree.OnSourceFilter;
      tree.SetBinding(ItemsSourceProperty, new Binding { Source = e.NewValue });
    }

    private void OnSourceFilter(object sender, FilterEventArgs e)
    {
      e.Accepted = this._sourceItemFilter == null || this._sourceItemFilter(e.Item);
    }

    private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((TreeViewEx)d).SelectContainer();
    }

    /// <summary>
    /// Selects the generated container of <see cref="SelectedItem"/>; a top-level one not generated
    /// yet is selected once the tree generates its containers.
    /// </summary>
    private void SelectContainer()
    {
      var container = FindContainer(this, this.SelectedItem);
      if (container != null)
        container.IsSelected = true;
    }

    private static TreeViewItem FindContainer(ItemsControl parent, object item)
    {
      var found = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
      for (var i = 0; found == null && i < parent.Items.Count; i++)
      {
        var child = parent.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
        if (child != null)
          found = FindContainer(child, item);
      }
      return found;
    }
  }

  /// <summary>
  /// A hyperlink that opens the file it points to when it is clicked.
  /// </summary>
  public class HyperlinkEx : Hyperlink
  {
    public HyperlinkEx(Inline childInline)
      : base(childInline)
    {
    }

    protected override void OnClick()
    {
      Process.Start(this.NavigateUri.LocalPath);
    }
  }
}
