// Stands in for the LorsaRa.Data library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Data
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;

  using LorsaRa.Common;
  using LorsaRa.Common.Conditions;
  using LorsaRa.Common.PropertyDefinitions;
  using LorsaRa.Products;

  /// <summary>
  /// A product group; as a condition it matches the products of this group or of its sub-groups.
  /// </summary>
  public class Group : ICondition<Product>
  {
    public Group()
    {
      this.Children = new List<Group>();
    }

    public IMultiCulture<string> Name { get; set; }

    public IList<Group> Children { get; private set; }

    public bool IsMatch(Product item)
    {
      return item.Group == this || this.Children.Any(c => c.IsMatch(item));
    }
  }

  public interface IDataSource
  {
    IEnumerable<T> GetItems<T>();
  }

  public interface IDataSourceFilter<TSource, TItem> : INotifyPropertyChanged
  {
    bool IsLoadingItems { get; }

    IEnumerable<TItem> Items { get; }
  }

  /// <summary>
  /// Loads the items of its data source that match its condition while <see cref="AutoLoadItems"/>
  /// is set. A load runs in the background and raises IsLoadingItems, Items, IsLoadingItems on the
  /// synchronization context that was current when it started; only the latest load is published.
  /// </summary>
  public class DataSourceFilter<T> : IDataSourceFilter<T, T>
  {
    private IDataSource _dataSource;
    private ICondition<T> _condition;
    private bool _autoLoadItems;
    private int _load;

    public event PropertyChangedEventHandler PropertyChanged;

    public IDataSource DataSource
    {
      get { return this._dataSource; }
      set
      {
        this._dataSource = value;
        this.AutoLoad();
      }
    }

    public ICondition<T> Condition
    {
      get { return this._condition; }
      set
      {
        var notifying = this._condition as INotifyPropertyChanged;
        if (notifying != null)
          notifying.PropertyChanged -= this.OnConditionPropertyChanged;
        this._condition = value;
        notifying = value as INotifyPropertyChanged;
        if (notifying != null)
          notifying.PropertyChanged += this.OnConditionPropertyChanged;
        this.AutoLoad();
      }
    }

    public bool AutoLoadItems
    {
      get { return this._autoLoadItems; }
      set
      {
        this._autoLoadItems = value;
        this.AutoLoad();
      }
    }

    public Predicate<string> SkipConditionChangePredicate { get; set; }

    public IEnumerable<T> Items { get; private set; }

    public bool IsLoadingItems { get; private set; }

    private void OnConditionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var skip = this.SkipConditionChangePredicate;
      if (skip == null || !skip(e.PropertyName))
        this.AutoLoad();
    }

    private void AutoLoad()
    {
      if (!this._autoLoadItems || this._dataSource == null)
        return;

      var load = ++this._load;
      var dataSource = this._dataSource;
      var condition = this._condition;
      var context = SynchronizationContext.Current;
      this.IsLoadingItems = true;
      this.OnPropertyChanged("IsLoadingItems");
      Task.Run(() => dataSource.GetItems<T>().Where(i => condition == null || condition.IsMatch(i)).ToList())
        .ContinueWith(task =>
        {
          SendOrPostCallback publish = state =>
          {
            if (load != this._load)
              return;
            this.Items = task.Result;
            this.OnPropertyChanged("Items");
            this.IsLoadingItems = false;
            this.OnPropertyChanged("IsLoadingItems");
          };
          if (context == null)
            publish(null);
          else
            context.Post(publish, null);
        });
    }

    private void OnPropertyChanged(string propertyName)
    {
      var handler = this.PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  public class ItemWithNameDescription<T>
  {
    public static readonly IProperty NameProperty = new Property<ItemWithNameDescription<T>>("Name", i => i.Name);

    public string Name { get; set; }

    public override string ToString()
    {
      return this.Name;
    }
  }
}
