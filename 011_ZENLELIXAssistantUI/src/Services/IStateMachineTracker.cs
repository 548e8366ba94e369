/*
 * Contract for observing a Stateless state machine of given state and trigger types.
 */
using Stateless;

namespace ZENLELIX.Assistant.UI.Services;
public interface IStateMachineTracker<TState, TTrigger>
{
    void Track(StateMachine<TState, TTrigger> stateMachine);
}
