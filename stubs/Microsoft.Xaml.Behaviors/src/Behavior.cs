// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): a behaviour is attached to one element and hooks it in OnAttached and
// unhooks it in OnDetaching. It is a Freezable, so while it sits in an element's
// Interaction.Behaviors collection it takes that element as its inheritance context, and bindings
// on its properties resolve against the element's DataContext (and ElementName scope).
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>Base of every behaviour; <see cref="Behavior{T}"/> adds the typed element.</summary>
public abstract class Behavior : Freezable
{
    private readonly Type _associatedType;
    private DependencyObject? _associatedObject;

    internal Behavior(Type associatedType)
    {
        _associatedType = associatedType;
    }

    /// <summary>The element this behaviour is attached to, or null while detached.</summary>
    protected DependencyObject? AssociatedObject => _associatedObject;

    /// <summary>
    /// Attaches the behaviour to <paramref name="dependencyObject"/> and calls OnAttached. Attaching
    /// again to the same element does nothing; a behaviour serves one element at a time.
    /// </summary>
    public void Attach(DependencyObject dependencyObject)
    {
        if (ReferenceEquals(dependencyObject, _associatedObject))
            return;

        if (_associatedObject != null)
            throw new InvalidOperationException("The behavior is already attached to another element.");

        if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
            throw new InvalidOperationException(
                $"{GetType().Name} can only be attached to a {_associatedType.Name}, not to a {dependencyObject.GetType().Name}.");

        _associatedObject = dependencyObject;

        if (dependencyObject != null)
            OnAttached();
    }

    /// <summary>Calls OnDetaching and forgets the element. Does nothing while detached.</summary>
    public void Detach()
    {
        if (_associatedObject == null)
            return;

        OnDetaching();

        _associatedObject = null;
    }

    /// <summary>Called after the element is set; hook its events here.</summary>
    protected virtual void OnAttached()
    {
    }

    /// <summary>Called before the element is released; unhook its events here.</summary>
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
    protected Behavior()
        : base(typeof(T))
    {
    }

    /// <summary>The element this behaviour is attached to; null while detached.</summary>
    protected new T AssociatedObject => (T)base.AssociatedObject!;
}
