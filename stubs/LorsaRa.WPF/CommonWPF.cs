// Stands in for the LorsaRa.Common.WPF library, which this repository does not hold; written from this project's calls only.
namespace LorsaRa.Common.WPF
{
  using System;
  using System.ComponentModel;
  using System.Windows;

  public static class Helper
  {
    /// <summary>
    /// Subscribes the handler through <see cref="PropertyChangedEventManager"/>, which holds the
    /// returned listener weakly: the caller keeps it for as long as it wants the events.
    /// </summary>
    public static IWeakEventListener RegisterWeakPropertyChanged(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
    {
      var listener = new PropertyChangedListener(handler);
      PropertyChangedEventManager.AddListener(source, listener, string.Empty);
      return listener;
    }

    private class PropertyChangedListener : IWeakEventListener
    {
      private readonly PropertyChangedEventHandler _handler;

      public PropertyChangedListener(PropertyChangedEventHandler handler)
      {
        this._handler = handler;
      }

      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
        this._handler(sender, (PropertyChangedEventArgs)e);
        return true;
      }
    }
  }
}

namespace LorsaRa.Common.WPF.Converters
{
  using System;
  using System.Collections;
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using System.Globalization;
  using System.Linq;
  using System.Windows.Data;

  /// <summary>
  /// Passes a list that notifies its changes as it is, and copies another sequence of T into an
  /// <see cref="ObservableCollection{T}"/> that an items control can follow.
  /// </summary>
  public class NotifyChangedToNotifyCollectionChangedListConverter<T> : IValueConverter
  {
    public static readonly NotifyChangedToNotifyCollectionChangedListConverter<T> Instance = new NotifyChangedToNotifyCollectionChangedListConverter<T>();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var items = value as IEnumerable;
      if (items == null || value is INotifyCollectionChanged)
        return value;
      return new ObservableCollection<T>(items.Cast<T>());
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
