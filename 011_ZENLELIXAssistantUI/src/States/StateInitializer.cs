/*
 * Holds a fixed starting state that a state machine can be seeded with.
 */
namespace ZENLELIX.Assistant.UI.States;

public class StateInitializer<T> : IStateInitializer<T>
{
    public StateInitializer(T initialState) 
        => InitialState = initialState;
    
    public T InitialState { get; }
}
