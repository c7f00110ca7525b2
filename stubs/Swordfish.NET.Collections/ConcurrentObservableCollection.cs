// Stand-in for Swordfish.NET.Collections' ConcurrentObservableCollection<T> (the NuGet package is
// not served here): a thread-safe list that enumerates a snapshot, so items can be removed while
// it is being enumerated, and that raises CollectionChanged and PropertyChanged for bindings.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Swordfish.NET.Collections;

/// <summary>
/// Only Add, Remove, Contains, Count and enumeration exist here. The library class is a full
/// IList&lt;T&gt; with an indexer and Clear.
/// </summary>
public class ConcurrentObservableCollection<T> : IEnumerable<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
    readonly object gate = new();
    readonly List<T> items = new();

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public event PropertyChangedEventHandler? PropertyChanged;

    public int Count
    {
        get
        {
            lock (gate)
            {
                return items.Count;
            }
        }
    }

    public void Add(T item)
    {
        int index;
        lock (gate)
        {
            index = items.Count;
            items.Add(item);
        }
        OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    public bool Remove(T item)
    {
        int index;
        lock (gate)
        {
            index = items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            items.RemoveAt(index);
        }
        OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        return true;
    }

    public bool Contains(T item)
    {
        lock (gate)
        {
            return items.Contains(item);
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (gate)
        {
            return items.ToList().GetEnumerator();
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    void OnChanged(NotifyCollectionChangedEventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
    }
}
