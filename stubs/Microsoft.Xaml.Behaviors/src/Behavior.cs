// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): a behaviour is attached to one element and hooks it in OnAttached. It is
// a Freezable, so while it sits in an element's Interaction.Behaviors collection it takes that
// element as its inheritance context, and bindings on its properties resolve against the
// element's DataContext (and ElementName scope).
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>Base of every behaviour; <see cref="Behavior{T}"/> adds the typed element.</summary>
public abstract class Behavior : Freezable
{
    private DependencyObject? _associatedObject;

    /// <summary>The element this behaviour is attached to, or null before it is attached.</summary>
    protected DependencyObject? AssociatedObject => _associatedObject;

    /// <summary>Attaches the behaviour to <paramref name="dependencyObject"/> and calls OnAttached.</summary>
    internal void Attach(DependencyObject dependencyObject)
    {
        _associatedObject = dependencyObject;
        OnAttached();
    }

    /// <summary>Called after the element is set; hook its events here.</summary>
    protected virtual void OnAttached()
    {
    }

    /// <summary>
    /// The behaviours override it to unhook their events; nothing here detaches a behaviour, so it
    /// is not called.
    /// </summary>
    protected virtual void OnDetaching()
    {
    }

    /// <summary>Copies (Freezable.Clone) are made with the behaviour type's parameterless constructor.</summary>
    protected override Freezable CreateInstanceCore()
    {
        return (Freezable)Activator.CreateInstance(GetType())!;
    }
}

/// <summary>A behaviour for elements of type <typeparamref name="T"/>.</summary>
public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    /// <summary>The element this behaviour is attached to; null before it is attached.</summary>
    protected new T AssociatedObject => (T)base.AssociatedObject!;
}
