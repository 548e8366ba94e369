// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): a trigger in an element's Interaction.Triggers that runs its actions
// each time the element raises the event named by EventName. XAML sets EventName before it adds
// the trigger to the collection, so the name is known when the trigger is attached.
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors;

/// <summary>Runs <see cref="Actions"/> when the element it is attached to raises <see cref="EventName"/>.</summary>
[ContentProperty(nameof(Actions))]
public sealed class EventTrigger : Freezable
{
    // The actions are the value of a dependency property, so this trigger becomes their
    // collection's inheritance context and the chain element -> triggers -> trigger -> actions
    // carries the element's DataContext down to the actions' bindings.
    private static readonly DependencyPropertyKey ActionsPropertyKey =
        DependencyProperty.RegisterReadOnly(
            nameof(Actions),
            typeof(FreezableCollection<InvokeCommandAction>),
            typeof(EventTrigger),
            new FrameworkPropertyMetadata(null));

    public EventTrigger()
    {
        SetValue(ActionsPropertyKey, new FreezableCollection<InvokeCommandAction>());
    }

    /// <summary>Name of the element's event that runs the actions, for example "Loaded".</summary>
    public string? EventName { get; set; }

    /// <summary>The actions run, in order, each time the event is raised.</summary>
    public FreezableCollection<InvokeCommandAction> Actions =>
        (FreezableCollection<InvokeCommandAction>)GetValue(ActionsPropertyKey.DependencyProperty);

    /// <summary>Hooks the event named by EventName on <paramref name="dependencyObject"/>.</summary>
    internal void Attach(DependencyObject dependencyObject)
    {
        var eventInfo = dependencyObject.GetType().GetEvent(EventName!)!;
        // OnEvent takes (object?, EventArgs), which fits any handler type of the (sender, args) form.
        var onEvent = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic)!;
        eventInfo.AddEventHandler(dependencyObject, Delegate.CreateDelegate(eventInfo.EventHandlerType!, this, onEvent));
    }

    private void OnEvent(object? sender, EventArgs e)
    {
        foreach (InvokeCommandAction action in Actions)
            action.Invoke();
    }

    protected override Freezable CreateInstanceCore()
    {
        return new EventTrigger();
    }
}
