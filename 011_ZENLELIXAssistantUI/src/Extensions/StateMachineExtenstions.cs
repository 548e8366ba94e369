/*
 * Fires a Stateless trigger on the WPF dispatcher thread only when the machine permits it, and
 * reports whether it fired.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using Stateless;

namespace ZENLELIX.Assistant.UI.Extensions;

public static class StateMachineExtenstions
{
    public static async Task<bool> TryChangeStateAsync<TState, TTrigger>(this StateMachine<TState, TTrigger> stateMachine,
        TTrigger trigger)
    {
        // CanFire is checked first, so a disallowed trigger returns false instead of making Fire
        // throw.
        if (stateMachine.CanFire(trigger))
        {
            // Dispatcher.Invoke returns the Task from FireAsync, and awaiting it waits for the
            // transition's async actions to finish.
            await Application.Current.Dispatcher.Invoke(() => stateMachine.FireAsync(trigger));
            
            return true;
        }

        return false;
    }

    public static bool TryChangeState<TState, TTrigger>(this StateMachine<TState, TTrigger> stateMachine, TTrigger trigger)
    {
        if (stateMachine.CanFire(trigger))
        {
            Application.Current.Dispatcher.Invoke(() => stateMachine.Fire(trigger));
            
            return true;
        }

        return false;
    }
}
