/*
 * Starts an installed product's executable from the install folder recorded in the local-machine
 * registry. LaunchProduct reads the "Install Path" value under the given key, joins the executable
 * name to it and starts the process. All of this runs inside resultProvider.Try with an error
 * code, a message and both inputs.
 */
using System.Diagnostics;
using ZENLELIX.Assistant.Services.Utilities.Interfaces;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Utilities.RegistryPathFinding;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.Launching;

internal class ProductLauncher : IProductLauncher
{
  private readonly ILogger<ProductLauncher> logger;
  private readonly IRegistryPathFinder registryPathFinder;
  private readonly IResultProvider resultProvider;

  private const string INSTALL_PATH_REG_KEY = "Install Path";

  public ProductLauncher(
    ILogger<ProductLauncher> _logger,
    IRegistryPathFinder _registryPathFinder,
    IResultProvider _resultProvider
  )
  {
    logger = _logger;
    registryPathFinder = _registryPathFinder;
    resultProvider = _resultProvider;
  }

  public Result LaunchProduct(string executableName, string registryPath)
  {
    return resultProvider.Try(() =>
    {
      var installPath = registryPathFinder.GetLocalMachineKeyValue(registryPath!, INSTALL_PATH_REG_KEY);
      // A null or empty value raises ArgumentException inside the Try, so no process is started.
      if (string.IsNullOrEmpty(installPath))
      {
        throw new ArgumentException("Could not find Install Path registry key in path " + registryPath);
      }

      // For example, "C:\Prog\Foo" and "foo.exe" give "C:\Prog\Foo\foo.exe". If executableName is
      // itself rooted, Path.Combine returns it unchanged.
      var fullpath = Path.Combine(installPath, executableName);
      logger.LogInformation("Launching " + fullpath);
      // The returned handle, which may be null, is released at once without waiting for the
      // product to exit.
      Process.Start(fullpath)?.Dispose();
    }, "FailedToLaunchProduct", "Could not launch product", new { executableName, registryPath });
  }
}
