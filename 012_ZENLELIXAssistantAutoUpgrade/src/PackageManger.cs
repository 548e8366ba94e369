/*
 * Backs IPackageManger with Windows package APIs. The version comes from Package.Current, which
 * requires the process to run with package identity. Each update uses a new PackageManager and
 * passes the URIs and options straight through.
 */
using Windows.Management.Deployment;

namespace ZENLELIX.Assistant.AutoUpgrade;

internal class PackageManger : IPackageManger
{
    public Version GetCurrentPackageVersion()
    {
        return new Version(Windows.ApplicationModel.Package.Current.Id.Version.Major,
            Windows.ApplicationModel.Package.Current.Id.Version.Minor,
            Windows.ApplicationModel.Package.Current.Id.Version.Build,
            Windows.ApplicationModel.Package.Current.Id.Version.Revision);
    }

    public async Task UpdatePackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris,
        DeploymentOptions deploymentOptions)
    {
        PackageManager packageManager = new();
        await packageManager.UpdatePackageAsync(packageUri, dependencyPackageUris, deploymentOptions);
    }
}
