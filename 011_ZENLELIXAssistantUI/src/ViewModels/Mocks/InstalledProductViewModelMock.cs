/*
 * Builds one sample InstalledProductViewModel in the Installed state, with every constructor
 * dependency null and a cloud-licensed product that has both minor and major upgrades flagged.
 */
using ZENLELIX.Assistant.Entities.Enums;
using ZENLELIX.Assistant.UI.Models;
using ZENLELIX.Assistant.UI.States.Product;
using ZENLELIX.Assistant.UI.ViewModels.Product;

namespace ZENLELIX.Assistant.UI.ViewModels.Mocks;

public static class InstalledProductViewModelMock
{
    /// <summary>
    /// State is set through the object initializer, so it is assigned after the constructor runs,
    /// and a fresh instance is made on each read.
    /// </summary>
    public static InstalledProductViewModel Installed =>  new (null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null)
    {
        State = InstalledProductState.Installed,
        Product = new ProductModel
        {
            ImageUrl = "https://media.example/core/media/media.nl?id=1",
            Name = "Etabs",
            LicenseTypeDescription = "Cloud",
            LicenseSource = ProductLicenseSource.CloudLicense,
            Version = "22",
            HasMinorUpgrades = true,
            HasMajorUpgrades = true
        },
        InstallationProgress = new InstallationProgressModel
        {
            HasInstallationProgress = true,
            InstallationProgress = 25,
            InstallationStep = "Installation Step",
            InstallationStepPhase = "Installation Phase",
        }
    };
}
