/*
 * Lets the user pick a license type in a popup and save it to a license file. Initialize stores
 * the input and the host's TaskCompletionSource, lists AvailableLicenseTypes and preselects the
 * one whose Key equals CurrentLicenseType. OkCommand writes the selected key through
 * IProductLicenseService and, on success, completes the source with LicenseModeChanged true.
 * CancelCommand completes it with false without writing. A failed write only fills ErrorInfo and
 * keeps the popup waiting.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.Licensing;
using ZENLELIX.Assistant.UI.Extensions;

namespace ZENLELIX.Assistant.UI.ViewModels.Popup.Content;

public class ChangeLicenseModePopupInput : IPopupContentInput
{
    public ChangeLicenseModePopupInput(string productName, string majorVersion, string currentLicenseType, string licenseFilePath, IEnumerable<ProductLicenseType> availableLicenseTypes, ChangeLicenseFor changeLicenseFor)
    {
        ProductName = productName;
        MajorVersion = majorVersion;
        CurrentLicenseType = currentLicenseType;
        LicenseFilePath = licenseFilePath;
        AvailableLicenseTypes = availableLicenseTypes;
        ChangeLicenseFor = changeLicenseFor;
    }

    public string ProductName { get; }
    public string MajorVersion { get; }
    public string CurrentLicenseType { get; }
    public string LicenseFilePath { get; }
    public IEnumerable<ProductLicenseType> AvailableLicenseTypes { get; }

    public ChangeLicenseFor ChangeLicenseFor { get; }
}

public class ChangeLicenseModePopupOutput : IPopupContentOutput
{
    public ChangeLicenseModePopupOutput(bool licenseModeChanged)
    {
        LicenseModeChanged = licenseModeChanged;
    }

    public bool LicenseModeChanged { get; }
}

public partial class ChangeLicenseModePopupViewModel : ObservableObject, IPopupContentViewModel<ChangeLicenseModePopupInput, ChangeLicenseModePopupOutput>
{
    private readonly IProductLicenseService _licenseService;
    /// <summary>
    /// Null until Initialize runs, and while it is null both commands do nothing. A second
    /// SetResult on the same source throws.
    /// </summary>
    private TaskCompletionSource<ChangeLicenseModePopupOutput>? _taskCompletionSource;
    private ChangeLicenseModePopupInput? _changeLicenseModePopupInput;

    public ChangeLicenseModePopupViewModel(IProductLicenseService licenseService)
    {
        _licenseService = licenseService;

        CancelCommand = new RelayCommand(() =>
        {
            _taskCompletionSource?.SetResult(new ChangeLicenseModePopupOutput(false));
        });

        OkCommand = new AsyncRelayCommand(OkAsync);
    }

    [ObservableProperty]
    private IEnumerable<ProductLicenseType> _licenseTypes = new List<ProductLicenseType>();

    [ObservableProperty]
    private ProductLicenseType? _selectedLicenseType;

    public IRelayCommand CancelCommand { get; }
    public IAsyncRelayCommand OkCommand { get; }

    [ObservableProperty]
    private string _errorInfo = string.Empty;

    public void Initialize(ChangeLicenseModePopupInput parameters, TaskCompletionSource<ChangeLicenseModePopupOutput> taskCompletionSource)
    {
        _taskCompletionSource = taskCompletionSource;

        _changeLicenseModePopupInput = parameters;

        LicenseTypes = parameters.AvailableLicenseTypes;

        // The match is ordinal and case-sensitive on Key; if nothing matches, the selection is
        // null and OK does nothing.
        SelectedLicenseType = parameters.AvailableLicenseTypes.FirstOrDefault(license => license.Key == parameters.CurrentLicenseType);

        ErrorInfo = string.Empty;
    }

    private async Task OkAsync()
    {
        if (_changeLicenseModePopupInput == null || SelectedLicenseType == null)
        {
            return;
        }

        // Unlike the level popup, the key is written as it stands, with no mapping of any value.
        var result = await _licenseService.WriteProductLicenseAsync(_changeLicenseModePopupInput.LicenseFilePath, SelectedLicenseType.Key);

        if (result.IsFailed)
        {
            // The source stays uncompleted, so ShowAsync keeps waiting and the user can retry or
            // cancel.
            ErrorInfo = result.Error();
            return;
        }

        _taskCompletionSource?.SetResult(new ChangeLicenseModePopupOutput(true));
    }
}
