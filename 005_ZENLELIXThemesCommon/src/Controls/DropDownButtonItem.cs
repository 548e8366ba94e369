/*
 * A list item that runs an ICommand on mouse-up and then closes the DropDownButton that owns its
 * popup. Its IsEnabled follows the command's CanExecute, refreshed whenever the Command property
 * changes or the command raises CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;

using ZENLELIX.Themes.Common.Helpers;

namespace ZENLELIX.Themes.Common.Controls;

public class DropDownButtonItem : System.Windows.Controls.Control
{
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(DropDownButtonItem));

    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(DropDownButtonItem),
            new PropertyMetadata(OnCommandChanged));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(DropDownButtonItem));

    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(nameof(Icon), typeof(object), typeof(DropDownButtonItem));

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public object Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>
    /// Moves the CanExecuteChanged handler from the old command to the new one, so only the current
    /// command drives this item, then refreshes IsEnabled at once.
    /// </summary>
    private static void OnCommandChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is DropDownButtonItem item)
        {
            if (e.OldValue is ICommand oldCommand)
                oldCommand.CanExecuteChanged -= item.OnCanExecuteChanged;

            if (e.NewValue is ICommand newCommand)
                newCommand.CanExecuteChanged += item.OnCanExecuteChanged;

            item.UpdateCanExecute();
        }
    }

    private void OnCanExecuteChanged(object sender, EventArgs e)
    {
        UpdateCanExecute();
    }

    private void UpdateCanExecute()
    {
        // With no command the item stays enabled. With a command, CanExecute(CommandParameter)
        // decides, so a false result greys the item out.
        IsEnabled = Command?.CanExecute(CommandParameter) ?? true;
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        // Here a null command counts as false, so clicking an item that has no command does
        // nothing and leaves the list open.
        if (Command?.CanExecute(CommandParameter) ?? false)
        {
            Command.Execute(CommandParameter);

            // The item sits in the popup's own visual tree, so a plain parent search would stop at
            // the popup root. This helper crosses over through the popup's placement target
            // instead.
            var parent = TreeHelper.FindVisualParentOutsidePopup<DropDownButton>(this);
            if (parent != null)
                parent.IsDropDownOpen = false;
        }
    }
}
