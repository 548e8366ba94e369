// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the collection behind Interaction.Behaviors. Once it belongs to an
// element, every behaviour added is attached to that element and every behaviour removed is
// detached. Being a FreezableCollection, it passes the element on to its behaviours as their
// inheritance context, which is what lets bindings on the behaviours find the DataContext.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>The behaviours of one element; see <see cref="Interaction.GetBehaviors"/>.</summary>
public sealed class BehaviorCollection : FreezableCollection<Behavior>
{
    // Behaviours attached so far, so removals and Reset can detach exactly those.
    private readonly List<Behavior> _attached = new();

    public BehaviorCollection()
    {
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    /// <summary>The element whose behaviours these are, or null before the collection is attached.</summary>
    public DependencyObject? AssociatedObject { get; private set; }

    /// <summary>Ties the collection to <paramref name="dependencyObject"/> and attaches every behaviour in it.</summary>
    public void Attach(DependencyObject dependencyObject)
    {
        if (ReferenceEquals(dependencyObject, AssociatedObject))
            return;

        if (AssociatedObject != null)
            throw new InvalidOperationException("The behavior collection is already attached to another element.");

        AssociatedObject = dependencyObject;
        foreach (Behavior behavior in this)
            AttachBehavior(behavior);
    }

    /// <summary>Detaches every behaviour and releases the element.</summary>
    public void Detach()
    {
        foreach (Behavior behavior in _attached.ToList())
            DetachBehavior(behavior);

        AssociatedObject = null;
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (AssociatedObject == null)
            return;

        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            foreach (Behavior behavior in _attached.ToList())
                DetachBehavior(behavior);
            foreach (Behavior behavior in this)
                AttachBehavior(behavior);
            return;
        }

        if (e.OldItems != null)
            foreach (Behavior behavior in e.OldItems)
                DetachBehavior(behavior);

        if (e.NewItems != null)
            foreach (Behavior behavior in e.NewItems)
                AttachBehavior(behavior);
    }

    private void AttachBehavior(Behavior behavior)
    {
        if (_attached.Contains(behavior))
            return;

        behavior.Attach(AssociatedObject!);
        _attached.Add(behavior);
    }

    private void DetachBehavior(Behavior behavior)
    {
        if (_attached.Remove(behavior))
            behavior.Detach();
    }

    protected override Freezable CreateInstanceCore()
    {
        return new BehaviorCollection();
    }
}
