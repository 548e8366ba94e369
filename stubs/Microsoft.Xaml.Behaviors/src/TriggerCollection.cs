// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the collection behind Interaction.Triggers; the triggers pass the
// element's inheritance context on to their actions.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>The triggers of one element; see <see cref="Interaction.GetTriggers"/>.</summary>
public sealed class TriggerCollection : AttachableCollection<EventTrigger>
{
    private protected override void AttachItem(EventTrigger trigger, DependencyObject dependencyObject)
    {
        trigger.Attach(dependencyObject);
    }

    protected override Freezable CreateInstanceCore()
    {
        return new TriggerCollection();
    }
}
