/*
 * A WPF control that runs product queries through a private DataSourceFilter<Product>. Condition,
 * DataSource, AutoLoadProducts and SkipConditionChangePredicate are forwarded to the filter by
 * their change callbacks. The filter reports back through a weak PropertyChanged registration. A
 * new Items result becomes Products, sorted by Comparer when one is set, and selects the first
 * product. The start of a load clears both Products and the selection. The Add command is enabled
 * only while a product is selected, and executing it raises SelectedProductsConfirmed.
 * ProductsCount and IsLoadingProducts are plain properties announced through
 * INotifyPropertyChanged.
 */
namespace LorsaRa.Products.WPF
{
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.Conditions;
    using LorsaRa.Common.PropertyDefinitions;
    using LorsaRa.Common.WPF;
    using LorsaRa.Data;
    using LorsaRa.Products;
    using LorsaRa.Products.WPF.Properties;
    using LorsaRa.UI.WPF;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class ProductsFilter : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Each new value is pushed to the filter as its query condition; a value of another type
        /// reaches the filter as null.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = 
            DependencyProperty.Register("Condition", typeof(ICondition<Product>), 
            typeof(ProductsFilter), new PropertyMetadata(new PropertyChangedCallback(OnConditionChanged)));
        public static readonly DependencyProperty DataSourceProperty = 
            DependencyProperty.Register("DataSource", typeof(IDataSource), 
            typeof(ProductsFilter), new PropertyMetadata(new PropertyChangedCallback(OnDataSourceChanged)));
        public static readonly DependencyProperty ProductsProperty = 
            DependencyProperty.Register("Products", typeof(IEnumerable<Product>), 
            typeof(ProductsFilter), new PropertyMetadata(new PropertyChangedCallback(OnProductsChanged)));
        /// <summary>
        /// Set by the control to the first product of every new result and cleared while loading;
        /// it also gates the Add command.
        /// </summary>
        public static readonly DependencyProperty SelectedProductProperty = 
            DependencyProperty.Register("SelectedProduct", typeof(Product), typeof(ProductsFilter));
        public static readonly DependencyProperty AddButtonVisibilityProperty = 
            DependencyProperty.Register("AddButtonVisibility", typeof(Visibility), typeof(ProductsFilter), 
            new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Defaults to false; the filter only hears about this property when the value actually
        /// changes.
        /// </summary>
        public static readonly DependencyProperty AutoLoadProductsProperty = 
            DependencyProperty.Register("AutoLoadProducts", typeof(bool), typeof(ProductsFilter), 
            new PropertyMetadata(new PropertyChangedCallback(OnAutoLoadProductsChanged)));
        public static readonly DependencyProperty FilteredProductsPropertiesProperty =
            DependencyProperty.Register("FilteredProductsProperties", typeof(IEnumerable<IProperty>), typeof(ProductsFilter),
            new PropertyMetadata(new PropertyChangedCallback(OnFilteredProductsPropertiesChanged)));
        public static readonly DependencyProperty SkipConditionChangePredicateProperty =
            DependencyProperty.Register("SkipConditionChangePredicate", typeof(Predicate<string>), typeof(ProductsFilter),
             new PropertyMetadata(new PropertyChangedCallback(OnSkipConditionChangePredicateChanged)));
        public static readonly DependencyProperty RowStyleProperty =
            DependencyProperty.Register("RowStyle", typeof(Style), typeof(ProductsFilter));
        /// <summary>
        /// Has no change callback, so a new comparer only takes effect at the next Items change
        /// reported by the filter.
        /// </summary>
        public static readonly DependencyProperty ComparerProperty =
            DependencyProperty.Register("Comparer", typeof(IComparer<Product>), typeof(ProductsFilter));
        private EventHandler<EventArgs> _selectedProductsConfirmed;
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Created in the constructor and never replaced, so every forwarded setting and every
        /// result comes through this one instance.
        /// </summary>
        private readonly DataSourceFilter<Product> _dataSourceFilter;
        /// <summary>
        /// The registration handle is kept in a field so it lives as long as the control does.
        /// </summary>
        private readonly IWeakEventListener _listener;


        public ProductsFilter()
        {
            // Hooks the shared Add command so OnCanAdd decides whether it is enabled and OnAdd
            // runs on execution.
            CommandBindings.Add(new CommandBinding(CommandHelper.AddCommand, OnAdd, OnCanAdd));
            _dataSourceFilter = new DataSourceFilter<Product>();
            // The filter must exist before this line, since the registration attaches to that
            // instance.
            _listener = LorsaRa.Common.WPF.Helper.RegisterWeakPropertyChanged(_dataSourceFilter, OnDataSourceFilterPropertyChanged);
        }

        static ProductsFilter()
        {
            // Makes theme lookup use the style keyed by this type, so the control's template comes
            // from the theme dictionary.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductsFilter), 
                new FrameworkPropertyMetadata(typeof(ProductsFilter)));
        }


        public event EventHandler<EventArgs> SelectedProductsConfirmed
        {
            add { _selectedProductsConfirmed += value; }
            remove { _selectedProductsConfirmed -= value; }
        }
        public ICondition<Product> Condition
        {
            get { return (ICondition<Product>)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }
        public IDataSource DataSource
        {
            get { return (IDataSource)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        public IEnumerable<Product> Products
        {
            get { return (IEnumerable<Product>)GetValue(ProductsProperty); }
            set { SetValue(ProductsProperty, value); }
        }
        public Product SelectedProduct
        {
            get { return (Product)GetValue(SelectedProductProperty); }
            set { SetValue(SelectedProductProperty, value); }
        }
        public Visibility AddButtonVisibility
        {
            get { return (Visibility)GetValue(AddButtonVisibilityProperty); }
            set { SetValue(AddButtonVisibilityProperty, value); }
        }
        public bool AutoLoadProducts
        {
            get { return (bool)GetValue(AutoLoadProductsProperty); }
            set { SetValue(AutoLoadProductsProperty, value); }
        }
        /// <summary>
        /// Enumerates Products on every read and returns 0 when Products is null. It has no change
        /// tracking of its own and is announced from OnProductsChanged.
        /// </summary>
        public int ProductsCount
        {
            get
            {
                return Products != null ? Products.Count() : 0;
            }
        }
        public IEnumerable<IProperty> FilteredProductsProperties
        {
            get { return (IEnumerable<IProperty>)GetValue(FilteredProductsPropertiesProperty); }
            set { SetValue(FilteredProductsPropertiesProperty, value); }
        }
        public Predicate<string> SkipConditionChangePredicate
        {
            get { return (Predicate<string>)GetValue(SkipConditionChangePredicateProperty); }
            set { SetValue(SkipConditionChangePredicateProperty, value); }
        }
        /// <summary>
        /// Reads the filter's flag directly; its change notification is posted from
        /// OnDataSourceFilterPropertyChanged.
        /// </summary>
        public bool IsLoadingProducts
        {
            get
            {
                return _dataSourceFilter.IsLoadingItems;
            }
        }
        public Style RowStyle
        {
            get { return (Style)GetValue(RowStyleProperty); }
            set { SetValue(RowStyleProperty, value); }
        }
        public IComparer<Product> Comparer
        {
            get { return (IComparer<Product>)GetValue(ComparerProperty); }
            set { SetValue(ComparerProperty, value); }
        }


        // INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }


        // Events Handlers
        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductsFilter).OnDataSourceChanged(e);
        }
        /// <summary>
        /// The static dependency-property callbacks cast the sender and forward to instance methods
        /// of the same name.
        /// </summary>
        private static void OnConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductsFilter).OnConditionChanged(e);
        }
        private static void OnAutoLoadProductsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductsFilter).OnAutoLoadProductsChanged(e);
        }
        private static void OnProductsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductsFilter).OnProductsChanged(e);
        }
        private static void OnFilteredProductsPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }
        private static void OnSkipConditionChangePredicateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as ProductsFilter;
            // An as-cast, so clearing the property or assigning another type hands the filter
            // null.
            filter._dataSourceFilter.SkipConditionChangePredicate = e.NewValue as Predicate<string>;
        }
        private void OnAdd(object sender, ExecutedRoutedEventArgs e)
        {
            // With no subscribers, executing Add does nothing.
            if (_selectedProductsConfirmed != null)
            {
                _selectedProductsConfirmed(this, EventArgs.Empty);
            }
        }
        private void OnCanAdd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requery of the command re-reads this, so clearing SelectedProduct during a load
            // disables Add.
            e.CanExecute = SelectedProduct != null;
        }

        // Private Methods
        private void OnConditionChanged(DependencyPropertyChangedEventArgs e)
        {
            _dataSourceFilter.Condition = e.NewValue as ICondition<Product>;
        }
        private void OnDataSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            _dataSourceFilter.DataSource = e.NewValue as IDataSource;
        }
        private void OnAutoLoadProductsChanged(DependencyPropertyChangedEventArgs e)
        {
            // The cast cannot fail because the property is registered as bool.
            _dataSourceFilter.AutoLoadItems = (bool)e.NewValue;
        }
        private void OnProductsChanged(DependencyPropertyChangedEventArgs e)
        {
            // Products is a dependency property but ProductsCount is not, so bindings on the count
            // only refresh through this notification.
            NotifyPropertyChanged("ProductsCount");
        }
        private void OnDataSourceFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // For a new result with a comparer set, the items are copied into a new list before
            // sorting, leaving the filter's own collection in its order. E.g. Items [C, A, B] with
            // a name comparer gives Products [A, B, C] and selects A. Without a comparer, or with
            // null Items, Items is assigned as-is.
            if (e.PropertyName == "Items")
            {
                if (Comparer != null && _dataSourceFilter.Items != null)
                {
                    var sorted = _dataSourceFilter.Items.ToList();
                    sorted.Sort(Comparer);
                    this.Products = sorted;
                }
                else
                {
                    this.Products = _dataSourceFilter.Items;
                }
                // The first product is selected for any non-empty result; a null or empty result
                // clears the selection.
                if (this.Products.IsNullOrEmpty() == false)
                {
                    SelectedProduct = this.Products.First();
                }
                else
                {
                    SelectedProduct = null;
                }
            }
            else if (e.PropertyName == "IsLoadingItems")
            {
                // When loading starts, the selection is cleared and then the list, so stale
                // results are not shown or confirmed during the query.
                if (_dataSourceFilter.IsLoadingItems)
                {
                    SelectedProduct = null;
                    this.Products = null;
                }
                // The notification is queued on the control's Dispatcher rather than raised
                // inline, so listeners see it after this handler has returned.
                Dispatcher.BeginInvoke(new Action(() => NotifyPropertyChanged("IsLoadingProducts")));
            }
        }
        private void NotifyPropertyChanged(string propertyName)
        {
            // Without subscribers, notifications are dropped.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
