/*
 * Supplies the initial state, of type T, for a state machine.
 */
using Stateless;

namespace ZENLELIX.Assistant.UI.States
{
    public interface IStateInitializer<T>
    {
        T InitialState { get; }
    }
}
