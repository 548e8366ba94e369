/*
 * Writes a level string as the full text of a file and refuses any file under the Windows or
 * System folders. The work runs inside the result provider's TryAsync. That call is passed an
 * error code, a message chosen by exception type, and the path and level as context, and its
 * Result is returned.
 */
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Utilities.Extensions;
using FluentResults;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Core.Utilities.Licensing;

public class ProductLevelSetterService : IProductLevelSetterService
{

    private readonly IResultProvider _resultProvider;
    private readonly ILogger<ProductLevelSetterService> _logger;

    public ProductLevelSetterService(
        RegistryPathFinding.IRegistryPathFinder _registryPathFinder,
        IResultProvider _resultProvider,
        ILogger<ProductLevelSetterService> _logger)
    {
        this._resultProvider = _resultProvider;
        this._logger = _logger;
    }

    public async Task<Result> WriteProductLevelAsync(string filePath, string level)
    {
        return await _resultProvider.TryAsync(async () =>
        {
            _logger.LogDebug($"Setting {level} level. FilePath: {filePath}");
            // Creating the directory first gives the write below a folder, and the returned
            // DirectoryInfo is then tested against the system paths by prefix.
            if (Directory.CreateDirectory(Path.GetDirectoryName(filePath)!).IsSystemDirectory())
            {
                throw new UnauthorizedAccessException($"Cannot write SYSTEM file {filePath}.");
            }
            await File.WriteAllTextAsync(filePath, level);
        },
        _ => "FailedToSetProductCommonLevel",
        ex => ex is UnauthorizedAccessException ? $"Access denied. Could not set system product level." : "Could not set system product level",
        new { filePath, level });
    }
}
