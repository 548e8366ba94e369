// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): the action of an EventTrigger that runs a command. It is a Freezable in
// the trigger's Actions, so a binding on Command resolves against the DataContext of the element
// the trigger is attached to.
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors;

/// <summary>Runs <see cref="Command"/> when its trigger fires, if the command can run then.</summary>
public sealed class InvokeCommandAction : Freezable
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(
            nameof(Command),
            typeof(ICommand),
            typeof(InvokeCommandAction),
            new FrameworkPropertyMetadata(null));

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    internal void Invoke()
    {
        var command = Command;
        if (command != null && command.CanExecute(null))
            command.Execute(null);
    }

    protected override Freezable CreateInstanceCore()
    {
        return new InvokeCommandAction();
    }
}
