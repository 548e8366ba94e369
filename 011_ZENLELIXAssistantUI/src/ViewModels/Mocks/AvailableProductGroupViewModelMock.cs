/*
 * Provides sample AvailableProductGroupViewModel instances for the Installing, Installed,
 * Available and Blocked states. Each one passes a StateInitializer as the sixth constructor
 * argument and null for every other dependency, then fills display properties through an object
 * initializer. All four share one static product list and the same progress value of 25, so the
 * samples differ only in state and, for Installing, in the step text.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ZENLELIX.Assistant.UI.Models;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.UI.States;
using ZENLELIX.Assistant.UI.States.Product;
using ZENLELIX.Assistant.UI.ViewModels.Product;

namespace ZENLELIX.Assistant.UI.ViewModels.Mocks;

public static class AvailableProductGroupViewModelMock
{
    /// <summary>
    /// One static collection backs all four samples, so Products is the same instance in each and
    /// Product is its single item; adding to it through one sample would show in all of them.
    /// </summary>
    private static readonly ObservableCollection<ProductModel> Products = new() { new ProductModel
    {
        ImageUrl = "https://media.example/core/media/media.nl?id=1",
        Name = "Etabs",
        LicenseTypeDescription = "Cloud",
        Version = "22",
    }};
    
    /// <summary>
    /// The initial state is passed as a StateInitializer rather than set afterwards.
    /// </summary>
    public static AvailableProductGroupViewModel Installing => new (null, null, null, null, null, new StateInitializer<AvailableProductState>(AvailableProductState.Installing), null, null, null, null)
    {
        MajorVersion = "22",
        ProductName = "ETABS",
        Product = Products.First(),
        Products = Products,
        InstallationProgress = new InstallationProgressModel
        {
            HasInstallationProgress = true,
            InstallationProgress = 25,
            InstallationStep = $"4/4 - Microsoft Visual C++ 2019 Redistributable Package (x86) 14.28.29914.0",
            InstallationStepPhase = "Installation Phase",
        },
        UserInfoService = new UserInfoObservableService()
    };

    /// <summary>
    /// As in the other samples, each read builds a fresh view model and a fresh
    /// UserInfoObservableService while the product list stays shared; only the state passed in
    /// differs from Available and Blocked.
    /// </summary>
    public static AvailableProductGroupViewModel Installed => new (null, null, null, null, null, new StateInitializer<AvailableProductState> (AvailableProductState.Installed), null, null, null, null)
    {
        MajorVersion = "22",
        ProductName = "ETABS",
        Product = Products.First(),
        Products = Products,
        InstallationProgress = new InstallationProgressModel
        {
            HasInstallationProgress = true,
            InstallationProgress = 25,
            InstallationStep = $"Installation Step",
            InstallationStepPhase = "Installation Phase",
        },
        UserInfoService = new UserInfoObservableService()
    };

    /// <summary>
    /// Progress stays filled in even in the Available state, so every sample here carries the same
    /// progress block whatever its state.
    /// </summary>
    public static AvailableProductGroupViewModel Available => new (null, null, null, null, null, new StateInitializer<AvailableProductState>(AvailableProductState.Available), null, null, null, null)
    {
        MajorVersion = "22",
        ProductName = "ETABS",
        Product = Products.First(),
        Products = Products,
        InstallationProgress = new InstallationProgressModel
        {
            HasInstallationProgress = true,
            InstallationProgress = 25,
            InstallationStep = $"Installation Step",
            InstallationStepPhase = "Installation Phase",
        },
        UserInfoService = new UserInfoObservableService()
    };
    
    /// <summary>
    /// Blocked is set only through the initializer; nothing in the object initializer marks the
    /// product as blocked.
    /// </summary>
    public static AvailableProductGroupViewModel Blocked => new (null, null, null, null, null, new StateInitializer<AvailableProductState> (AvailableProductState.Blocked), null, null, null, null)
    {
        MajorVersion = "22",
        ProductName = "ETABS",
        Product = Products.First(),
        Products = Products,
        InstallationProgress = new InstallationProgressModel
        {
            HasInstallationProgress = true,
            InstallationProgress = 25,
            InstallationStep = $"Installation Step",
            InstallationStepPhase = "Installation Phase",
        },
        UserInfoService = new UserInfoObservableService()
    };
}
