/*
 * Lets the user view, edit, save and remove a stored personal access token, with a small state
 * machine driving the screen. Commands call the token service and each outcome fires a trigger.
 * The transition callback copies the new state into State on the UI dispatcher and records the
 * state that was left, which CancelEdit uses to return from Editing. Each State change re-raises
 * can-execute for all five commands.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZENLELIX.Assistant.Auth.PersonalAccessToken;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.States;
using ZENLELIX.Assistant.UI.States.PersonalAccessToken;
using Stateless;

namespace ZENLELIX.Assistant.UI.ViewModels.PersonalAccessToken;

public partial class PersonalAccessTokenViewModel : ObservableObject
{
    private readonly IPersonalAccessTokenService _personalAccessTokenService;
    private readonly StateMachine<PersonalAccessTokenState, PersonalAccessTokenTrigger> _stateMachine;
    /// <summary>
    /// Set by every transition, reentry included, to the state just left; Editing's CancelEdit
    /// guards read it to choose where to go back to.
    /// </summary>
    private PersonalAccessTokenState _previousState;
    
    /// <summary>
    /// Holds the text being edited; changing it re-evaluates whether Save can run.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _editValue;

    [ObservableProperty]
    private string _personalAccessToken;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyCanExecuteChangedFor(nameof(EditCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelEditCommand))]
    [NotifyCanExecuteChangedFor(nameof(ReadCommand))]
    [NotifyCanExecuteChangedFor(nameof(RemoveCommand))]
    private PersonalAccessTokenState _state;

    public IRelayCommand SaveCommand { get; }
    public IRelayCommand EditCommand { get; }
    public IRelayCommand CancelEditCommand { get; }
    public IRelayCommand ReadCommand { get; }
    public IRelayCommand RemoveCommand { get; }
    
    public PersonalAccessTokenViewModel(IPersonalAccessTokenService personalAccessTokenService, IStateInitializer<PersonalAccessTokenState> stateInitializer)
    {
        _personalAccessTokenService = personalAccessTokenService;
        // The initial state is written straight to the _state field, so no change notification is
        // raised, and the same value seeds the machine.
        _stateMachine = new StateMachine<PersonalAccessTokenState, PersonalAccessTokenTrigger>(_state = stateInitializer.InitialState);

        _stateMachine.Configure(PersonalAccessTokenState.NotAvailable)
            .Permit(PersonalAccessTokenTrigger.Found, PersonalAccessTokenState.Available)
            .PermitReentry(PersonalAccessTokenTrigger.NotFound)
            .Permit(PersonalAccessTokenTrigger.ReadFailed, PersonalAccessTokenState.Failed)
            .Permit(PersonalAccessTokenTrigger.Edit, PersonalAccessTokenState.Editing);

        _stateMachine.Configure(PersonalAccessTokenState.Available)
            .Permit(PersonalAccessTokenTrigger.Remove, PersonalAccessTokenState.NotAvailable)
            .Permit(PersonalAccessTokenTrigger.RemoveFailed, PersonalAccessTokenState.Failed)
            .Permit(PersonalAccessTokenTrigger.Edit, PersonalAccessTokenState.Editing);

        // Three guarded CancelEdit routes return to the state Edit came from. Entering Editing
        // from Available leaves _previousState at Available, so CancelEdit goes back to Available;
        // from Failed it goes back to Failed.
        _stateMachine.Configure(PersonalAccessTokenState.Editing)
            .Permit(PersonalAccessTokenTrigger.Save, PersonalAccessTokenState.Available)
            .Permit(PersonalAccessTokenTrigger.SaveFailed, PersonalAccessTokenState.Failed)
            .PermitIf(PersonalAccessTokenTrigger.CancelEdit, PersonalAccessTokenState.Available, () => _previousState == PersonalAccessTokenState.Available)
            .PermitIf(PersonalAccessTokenTrigger.CancelEdit, PersonalAccessTokenState.NotAvailable, () => _previousState == PersonalAccessTokenState.NotAvailable)
            .PermitIf(PersonalAccessTokenTrigger.CancelEdit, PersonalAccessTokenState.Failed, () => _previousState == PersonalAccessTokenState.Failed);

        _stateMachine.Configure(PersonalAccessTokenState.Failed)
            .Permit(PersonalAccessTokenTrigger.Found, PersonalAccessTokenState.Available)
            .Permit(PersonalAccessTokenTrigger.NotFound, PersonalAccessTokenState.NotAvailable)
            .PermitReentry(PersonalAccessTokenTrigger.ReadFailed)
            .Permit(PersonalAccessTokenTrigger.Edit, PersonalAccessTokenState.Editing);
        
        // Dispatcher.Invoke runs the State assignment synchronously on the UI thread, and
        // _previousState is written afterwards on the calling thread.
        _stateMachine.OnTransitioned(transition =>
        {
            Application.Current.Dispatcher.Invoke(() => State = transition.Destination);
            _previousState = transition.Source;
        });

        // Save is enabled only while EditValue is non-empty; the other commands have no predicate
        // and can always execute.
        SaveCommand = new RelayCommand(Save, () => !string.IsNullOrEmpty(EditValue));
        EditCommand = new RelayCommand(Edit);
        CancelEditCommand = new RelayCommand(() => _stateMachine.TryChangeState(PersonalAccessTokenTrigger.CancelEdit));
        RemoveCommand = new RelayCommand(Remove);
        ReadCommand = new RelayCommand(Read);
    }

    /// <summary>
    /// Maps the read result to a trigger: a successful non-empty value is stored and fires Found, a
    /// successful null or empty value fires NotFound, and a failure fires ReadFailed.
    /// </summary>
    private void Read()
    {
        var readResult = _personalAccessTokenService.ReadPersonalAccessToken();
        if (readResult.IsSuccess && !string.IsNullOrEmpty(readResult.Value))
        {
            PersonalAccessToken = readResult.Value;
            _stateMachine.TryChangeState(PersonalAccessTokenTrigger.Found);
        }
        else if (readResult.IsSuccess)
        {
            _stateMachine.TryChangeState(PersonalAccessTokenTrigger.NotFound);
        }
        else if (!readResult.IsSuccess)
        {
            _stateMachine.TryChangeState(PersonalAccessTokenTrigger.ReadFailed);
        }
    }
    
    private void Save()
    {
        var setResult = _personalAccessTokenService.SetPersonalAccessToken(EditValue);
        if (setResult.IsSuccess)
        {
            // The machine moves to Available before PersonalAccessToken takes the edited value.
            _stateMachine.TryChangeState(PersonalAccessTokenTrigger.Save);
            PersonalAccessToken = EditValue;
        }
        else
        {
            _stateMachine.TryChangeState(PersonalAccessTokenTrigger.SaveFailed);
        }
    }

    private void Remove()
    {
        var removeResult = _personalAccessTokenService.RemovePersonalAccessToken();
        if (removeResult.IsSuccess)
        {
            _stateMachine.TryChangeState(PersonalAccessTokenTrigger.Remove);
            // After a successful removal the token is cleared; on failure it keeps its value while
            // the state becomes Failed.
            PersonalAccessToken = null;
        }
        else
        {
            _stateMachine.TryChangeState(PersonalAccessTokenTrigger.RemoveFailed);
        }
    }

    private void Edit()
    {
        // Copying the stored token into EditValue before entering Editing starts the edit from the
        // current value, and when there is no token Save stays disabled.
        EditValue = PersonalAccessToken;
        
        _stateMachine.TryChangeState(PersonalAccessTokenTrigger.Edit);
    }
}
