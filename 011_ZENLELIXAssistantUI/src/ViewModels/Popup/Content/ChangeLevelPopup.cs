/*
 * Lets the user pick a product level in a popup and save it. The popup host passes a
 * ChangeLevelPopupInput and a TaskCompletionSource to Initialize, which fills Levels and
 * preselects the current level. OkCommand writes the chosen key to LevelFilePath through
 * IProductLevelService, and CancelCommand closes without writing. Either command completes the
 * shared source with a ChangeLevelPopupOutput saying whether the level was written. Both commands
 * only act once Initialize has stored the input and the source.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.Licensing;
using ZENLELIX.Assistant.UI.Extensions;

namespace ZENLELIX.Assistant.UI.ViewModels.Popup.Content;

public class ChangeLevelPopupInput : IPopupContentInput
{
    public ChangeLevelPopupInput(string productName, string majorVersion, string productRegistryPath, string currentLevel, string levelFilePath, IEnumerable<ProductLevel> availableLevels, CommonLevelFileLocation commonLevelTextLocation, ChangeLevelFor changeLevelFor)
    {
        ProductName = productName;
        MajorVersion = majorVersion;
        ProductRegistryPath = productRegistryPath;
        CurrentLevel = currentLevel;
        LevelFilePath = levelFilePath;
        AvailableLevels = availableLevels;
        CommonLevelTextLocation = commonLevelTextLocation;
        ChangeLevelFor = changeLevelFor;
    }

    public string ProductName { get; }

    public string MajorVersion { get; }

    public string ProductRegistryPath { get; }

    public string CurrentLevel { get; }

    public string LevelFilePath { get; }
    public IEnumerable<ProductLevel> AvailableLevels { get; }
    public CommonLevelFileLocation CommonLevelTextLocation { get; }

    public ChangeLevelFor ChangeLevelFor { get; }
}

public class ChangeLevelPopupOutput : IPopupContentOutput
{
    public ChangeLevelPopupOutput(bool levelChanged)
    {
        LevelChanged = levelChanged;
    }

    public bool LevelChanged { get; }
}

public partial class ChangeLevelPopupViewModel : ObservableObject, IPopupContentViewModel<ChangeLevelPopupInput, ChangeLevelPopupOutput>
{
    private readonly IProductLevelService _productLevelService;
    /// <summary>
    /// Set by Initialize and completed once per show; TaskCompletionSource.SetResult throws if the
    /// source already holds a result.
    /// </summary>
    private TaskCompletionSource<ChangeLevelPopupOutput>? _taskCompletionSource;
    private ChangeLevelPopupInput? _changeLevelModePopupInput;

    public ChangeLevelPopupViewModel(IProductLevelService productLevelService)
    {
        _productLevelService = productLevelService;

        CancelCommand = new RelayCommand(() =>
        {
            _taskCompletionSource?.SetResult(new ChangeLevelPopupOutput(false));
        });

        OkCommand = new AsyncRelayCommand(OkAsync);
    }

    [ObservableProperty]
    private IEnumerable<ProductLevel> _levels = new List<ProductLevel>();

    [ObservableProperty]
    private ProductLevel? _selectedLevel;

    public IRelayCommand CancelCommand { get; }
    public IAsyncRelayCommand OkCommand { get; }

    [ObservableProperty]
    private string _errorInfo = string.Empty;

    public void Initialize(ChangeLevelPopupInput parameters, TaskCompletionSource<ChangeLevelPopupOutput> taskCompletionSource)
    {
        _taskCompletionSource = taskCompletionSource;

        _changeLevelModePopupInput = parameters;

        Levels = parameters.AvailableLevels;

        // The match is ordinal and case-sensitive on Key. With no match SelectedLevel stays null
        // and OkAsync returns without writing until the user picks a level.
        SelectedLevel = parameters.AvailableLevels.FirstOrDefault(level => level.Key == parameters.CurrentLevel);

        // Clears any error message left from an earlier show on this same instance.
        ErrorInfo = string.Empty;
    }

    private async Task OkAsync()
    {
        if (_changeLevelModePopupInput == null || SelectedLevel == null)
        {
            return;
        }

        // A "None" key in any casing is written as an empty string, so selecting "none" writes "";
        // any other key is written unchanged.
        var newLevel = SelectedLevel.Key.Equals("None", StringComparison.OrdinalIgnoreCase) ? string.Empty : SelectedLevel.Key;

        var result = await _productLevelService.WriteProductLevelAsync(_changeLevelModePopupInput.LevelFilePath, newLevel);

        // On failure the message is shown and the source is left uncompleted, so the popup stays
        // open for another try or for Cancel.
        if (result.IsFailed)
        {
            ErrorInfo = result.Error();
            return;
        }

        _taskCompletionSource?.SetResult(new ChangeLevelPopupOutput(true));
    }
}
