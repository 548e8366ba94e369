/*
 * Builds a sample ChangeLicenseModePopupViewModel with two placeholder license types and a null
 * dependency.
 */
using System.Collections.Generic;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.UI.ViewModels.Popup.Content;

namespace ZENLELIX.Assistant.UI.ViewModels.Mocks;

public static class ChangeLicenseModePopupViewModelMock
{
    public static ChangeLicenseModePopupViewModel Mock
    {
        get
        {
            var licenseTypes = new List<ProductLicenseType>
            {
                new()
                {
                    Description = "Description1",
                    Key = "Key1",
                },
                new()
                {
                    Description = "Description2",
                    Key = "Key2",
                }
            };
            
            // The selection is the first list element itself, so it is the very object held in
            // LicenseTypes.
            return new ChangeLicenseModePopupViewModel(null) { LicenseTypes = licenseTypes, SelectedLicenseType = licenseTypes[0]};
        }
    }
}
