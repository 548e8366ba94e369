// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the Interaction.Behaviors and Interaction.Triggers attached collections,
// so XAML can write <b:Interaction.Behaviors><local:SomeBehavior .../></b:Interaction.Behaviors>
// and <b:Interaction.Triggers><b:EventTrigger ...>...</b:EventTrigger></b:Interaction.Triggers>
// on an element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>Holds the attached behaviour and trigger collections of an element.</summary>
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
            new FrameworkPropertyMetadata(null, OnCollectionChanged<Behavior>));

    // Registered under a name other than "Triggers", for the same reason as the behaviours.
    private static readonly DependencyProperty TriggerCollectionProperty =
        DependencyProperty.RegisterAttached(
            "TriggerCollection",
            typeof(TriggerCollection),
            typeof(Interaction),
            new FrameworkPropertyMetadata(null, OnCollectionChanged<EventTrigger>));

    /// <summary>
    /// The behaviours of <paramref name="obj"/>; created and attached on first call, so it is never
    /// null.
    /// </summary>
    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        return GetOrCreate<BehaviorCollection>(obj, BehaviorCollectionProperty);
    }

    /// <summary>
    /// The triggers of <paramref name="obj"/>; created and attached on first call, so it is never
    /// null.
    /// </summary>
    public static TriggerCollection GetTriggers(DependencyObject obj)
    {
        return GetOrCreate<TriggerCollection>(obj, TriggerCollectionProperty);
    }

    private static TCollection GetOrCreate<TCollection>(DependencyObject obj, DependencyProperty property)
        where TCollection : Freezable, new()
    {
        var collection = (TCollection?)obj.GetValue(property);
        if (collection == null)
        {
            collection = new TCollection();
            // Setting the value makes obj the collection's inheritance context and, through the
            // change callback, attaches the collection to obj.
            obj.SetValue(property, collection);
        }

        return collection;
    }

    private static void OnCollectionChanged<T>(DependencyObject d, DependencyPropertyChangedEventArgs e) where T : DependencyObject
    {
        // A change inside the collection (a behaviour's own property, an action's Command) is
        // reported with the same collection as old and new value; nothing is to be attached then.
        if (ReferenceEquals(e.OldValue, e.NewValue))
            return;

        (e.NewValue as AttachableCollection<T>)?.Attach(d);
    }
}
