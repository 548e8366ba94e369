// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the Interaction.Behaviors attached collection, so XAML can write
// <b:Interaction.Behaviors><local:SomeBehavior .../></b:Interaction.Behaviors> on an element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>Holds the attached behaviour collection of an element.</summary>
public static class Interaction
{
    // Registered under a name other than "Behaviors", so the XAML reader does not find a
    // dependency property for Interaction.Behaviors and reads it through GetBehaviors, which
    // creates the collection on first use; XAML then adds the behaviours to that collection.
    private static readonly DependencyProperty BehaviorCollectionProperty =
        DependencyProperty.RegisterAttached(
            "BehaviorCollection",
            typeof(BehaviorCollection),
            typeof(Interaction),
            new FrameworkPropertyMetadata(null, OnBehaviorCollectionChanged));

    /// <summary>
    /// The behaviours of <paramref name="obj"/>; created and attached on first call, so it is never
    /// null.
    /// </summary>
    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        ArgumentNullException.ThrowIfNull(obj);

        var behaviors = (BehaviorCollection?)obj.GetValue(BehaviorCollectionProperty);
        if (behaviors == null)
        {
            behaviors = new BehaviorCollection();
            // Setting the value makes obj the collection's inheritance context and, through the
            // change callback, attaches the collection to obj.
            obj.SetValue(BehaviorCollectionProperty, behaviors);
        }

        return behaviors;
    }

    private static void OnBehaviorCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A change inside the collection (a behaviour's own property) is reported with the same
        // collection as old and new value; nothing is to be attached or detached then.
        if (ReferenceEquals(e.OldValue, e.NewValue))
            return;

        (e.OldValue as BehaviorCollection)?.Detach();
        (e.NewValue as BehaviorCollection)?.Attach(d);
    }
}
