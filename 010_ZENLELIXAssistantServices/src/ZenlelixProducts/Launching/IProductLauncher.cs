/*
 * Declares launching a product from an executable name and registry path, returning a Result.
 */
using FluentResults;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.Launching;

public interface IProductLauncher
{
    Result LaunchProduct(string executableName, string registryPath);
}
