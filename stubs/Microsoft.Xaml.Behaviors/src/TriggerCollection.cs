// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the collection behind Interaction.Triggers. Once it belongs to an
// element, every trigger added is attached to that element. Being a FreezableCollection, it
// passes the element on to its triggers (and they to their actions) as their inheritance context,
// which is what lets bindings on the actions find the DataContext.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>The triggers of one element; see <see cref="Interaction.GetTriggers"/>.</summary>
public sealed class TriggerCollection : FreezableCollection<EventTrigger>
{
    // The element whose triggers these are, or null before the collection is attached.
    private DependencyObject? _associatedObject;

    public TriggerCollection()
    {
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    /// <summary>Ties the collection to <paramref name="dependencyObject"/> and attaches every trigger in it.</summary>
    internal void Attach(DependencyObject dependencyObject)
    {
        _associatedObject = dependencyObject;
        foreach (EventTrigger trigger in this)
            trigger.Attach(dependencyObject);
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_associatedObject == null || e.NewItems == null)
            return;

        foreach (EventTrigger trigger in e.NewItems)
            trigger.Attach(_associatedObject);
    }

    protected override Freezable CreateInstanceCore()
    {
        return new TriggerCollection();
    }
}
