// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the collection behind Interaction.Behaviors.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>The behaviours of one element; see <see cref="Interaction.GetBehaviors"/>.</summary>
public sealed class BehaviorCollection : AttachableCollection<Behavior>
{
    private protected override void AttachItem(Behavior behavior, DependencyObject dependencyObject)
    {
        behavior.Attach(dependencyObject);
    }

    protected override Freezable CreateInstanceCore()
    {
        return new BehaviorCollection();
    }
}
