// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the collection behind Interaction.Behaviors. Once it belongs to an
// element, every behaviour added is attached to that element. Being a FreezableCollection, it
// passes the element on to its behaviours as their inheritance context, which is what lets
// bindings on the behaviours find the DataContext.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>The behaviours of one element; see <see cref="Interaction.GetBehaviors"/>.</summary>
public sealed class BehaviorCollection : FreezableCollection<Behavior>
{
    // The element whose behaviours these are, or null before the collection is attached.
    private DependencyObject? _associatedObject;

    public BehaviorCollection()
    {
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    /// <summary>Ties the collection to <paramref name="dependencyObject"/> and attaches every behaviour in it.</summary>
    internal void Attach(DependencyObject dependencyObject)
    {
        _associatedObject = dependencyObject;
        foreach (Behavior behavior in this)
            behavior.Attach(dependencyObject);
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_associatedObject == null || e.NewItems == null)
            return;

        foreach (Behavior behavior in e.NewItems)
            behavior.Attach(_associatedObject);
    }

    protected override Freezable CreateInstanceCore()
    {
        return new BehaviorCollection();
    }
}
