/*
 * Abstracts reading the installed package version and updating the package through Windows
 * deployment.
 */
using Windows.Management.Deployment;

namespace ZENLELIX.Assistant.AutoUpgrade;

public interface IPackageManger
{
    Version GetCurrentPackageVersion();

    Task UpdatePackageAsync(
        Uri packageUri,
        IEnumerable<Uri> dependencyPackageUris,
        DeploymentOptions deploymentOptions);
}
