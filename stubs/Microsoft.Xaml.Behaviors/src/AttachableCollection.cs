// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the common part of BehaviorCollection and TriggerCollection. Once the
// collection belongs to an element, every item in it or added later is attached to that element.
// Being a FreezableCollection, it passes the element on to its items as their inheritance
// context, which is what lets bindings on them find the DataContext.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>Items attached to one element; see <see cref="Interaction"/>.</summary>
public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject
{
    // The element whose items these are, or null before the collection is attached.
    private DependencyObject? _associatedObject;

    protected AttachableCollection()
    {
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    /// <summary>Ties the collection to <paramref name="dependencyObject"/> and attaches every item in it.</summary>
    internal void Attach(DependencyObject dependencyObject)
    {
        _associatedObject = dependencyObject;
        foreach (T item in this)
            AttachItem(item, dependencyObject);
    }

    /// <summary>Attaches one item to <paramref name="dependencyObject"/>.</summary>
    private protected abstract void AttachItem(T item, DependencyObject dependencyObject);

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_associatedObject == null || e.NewItems == null)
            return;

        foreach (T item in e.NewItems)
            AttachItem(item, _associatedObject);
    }
}
