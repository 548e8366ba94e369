/*
 * Scrolls a ListView so that its selected item is brought into view whenever the selection
 * changes. This covers changes made from code or a binding as well as clicks.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Behaviors
{
    internal class ListViewScrollToSelectedItemBehavior : Behavior<ListView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= OnSelectionChanged;

            base.OnDetaching();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ListView derives from ListBox, so the pattern matches. A cleared selection (null
            // SelectedItem) is skipped.
            if (sender is ListBox listBox && listBox.SelectedItem != null)
            {
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
        }
    }
}
