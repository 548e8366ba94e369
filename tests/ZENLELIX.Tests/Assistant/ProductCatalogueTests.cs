/*
 * Checks upgrade finding over a mixed catalogue. Also checks how the products service's JSON
 * answer maps onto products, their levels and licence modes, and their owner.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;
using ZENLELIX.Assistant.Services.ZenlelixProducts.UpgradeFinding;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Assistant;

public class ProductCatalogueTests
{
    private static Product Of(string name, string version) => new() { ProductName = name, Version = version };

    [Fact]
    public void Upgrades_are_later_versions_of_the_same_product_split_by_major()
    {
        using var services = AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"));
        var finder = services.GetRequiredService<IUpgradeFinder>();
        // The catalogue is out of order and holds another product as well as a version that is not
        // numeric.
        Product[] catalogue = [Of("Tool", "5.10"), Of("Tool", "5.1"), Of("Tool", "5.2"), Of("Tool", "7.1"), Of("Tool", "5.3"), Of("Tool", "6.0"), Of("Other", "9.0"), Of("Tool", "next")];

        // From 5.2, minor upgrades are the later 5.x versions of the same product in ascending
        // numeric order. 5.10 follows 5.3 because 10 > 3, and 5.1 and 5.2 are left out as not
        // later.
        Assert.Equal(["5.3", "5.10"], finder.FindMinorUpgrades(Of("Tool", "5.2"), catalogue).Select(p => p.Version));
        // Major upgrades are the later majors in ascending order; Other 9.0 is left out because it
        // is another product.
        Assert.Equal(["6.0", "7.1"], finder.FindMajorUpgrades(Of("Tool", "5.2"), catalogue).Select(p => p.Version));
        // A current version that does not parse yields no major upgrades.
        Assert.Empty(finder.FindMajorUpgrades(Of("Tool", "next"), catalogue));
    }

    [Fact]
    public async Task The_catalogue_maps_to_products_and_their_owner()
    {
        // JSON keys with spaces map to properties: "Item Class" to ProductName, "Version" to
        // MajorVersion, "Minor Version" to Version, "Installation Download" to
        // InstallationDownload and "Content-Length" to ContentLength.
        using var http = new LocalHttpServer
        {
            Answer = _ => (200, """
            {
              "downloadPermission": true, "contactName": "Jane", "company": "Contoso", "licenseCustomer": "C1", "licenseParent": "P1",
              "products": [
                { "Item Class": "Tool", "Version": "5", "Minor Version": "5.2", "Installation Download": "http://localhost/Tool.exe",
                  "Levels": [ { "key": "adv", "name": "Advanced" } ], "LicenseMode": [ { "key": "net", "name": "Network" } ],
                  "LevelTextLocation": "Program Data Folder", "Content-Length": 42 },
                { "Item Class": "Tool", "Version": "6", "Minor Version": "6.0", "LevelTextLocation": "Application Folder" },
                { "Item Class": "Tool", "Version": "7", "Minor Version": "7.0", "LevelTextLocation": "program data folder" }
              ]
            }
            """)
        };
        using var services = AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"), http.BaseUri);

        var result = await services.GetRequiredService<IAllProductsServiceClient>().GetAsync();

        // downloadPermission becomes Permissions.CanDownload.
        Assert.Equal(("Jane", "Contoso", "C1", "P1", true), (result.ProductsOwner.ContactName, result.ProductsOwner.Company, result.ProductsOwner.LicenseCustomer, result.ProductsOwner.LicenseParent, result.ProductsOwner.Permissions.CanDownload));
        var tool = result.Products[0];
        Assert.Equal(("Tool", "5", "5.2", "http://localhost/Tool.exe", 42L), (tool.ProductName, tool.MajorVersion, tool.Version, tool.InstallationDownload, tool.ContentLength));
        Assert.Equal(("adv", "Advanced"), (tool.AvailableProductLevels.Single().Key, tool.AvailableProductLevels.Single().Description));
        Assert.Equal(("net", "Network"), (tool.AvailableProductLicenseTypes.Single().Key, tool.AvailableProductLicenseTypes.Single().Description));
        // Matching respects case: "Program Data Folder" maps to ProgramDataFolder, but "program
        // data folder" falls back to NotSet.
        Assert.Equal([CommonLevelFileLocation.ProgramDataFolder, CommonLevelFileLocation.ApplicationFolder, CommonLevelFileLocation.NotSet],
            result.Products.Select(p => p.CommonLevelTextLocation));
    }
}
