/*
 * Writes a license type string as the whole content of a file and refuses targets under the
 * Windows or System folders. The body is handed to the result provider's TryAsync together with an
 * error code, an exception-dependent message, and the path and license type as context. The Result
 * it produces is what callers receive.
 */
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Utilities.Extensions;
using FluentResults;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Core.Utilities.Licensing;

public class ProductLicenseSetterService : IProductLicenseSetterService
{

    private readonly IResultProvider _resultProvider;
    private readonly ILogger<ProductLicenseSetterService> _logger;

    public ProductLicenseSetterService(
        IResultProvider _resultProvider,
        ILogger<ProductLicenseSetterService> _logger)
    {
        this._resultProvider = _resultProvider;
        this._logger = _logger;
    }

    public async Task<Result> WriteProductLicenseAsync(string filePath, string licenseType)
    {
        return await _resultProvider.TryAsync(async () =>
        {
            _logger.LogDebug($"Setting {licenseType} license type. FilePath: {filePath}");
            if (Directory.CreateDirectory(Path.GetDirectoryName(filePath)!).IsSystemDirectory())
            {
                // This exception type makes the message selector below choose the access-denied
                // text.
                throw new UnauthorizedAccessException($"Cannot write SYSTEM file {filePath}.");
            }
            await File.WriteAllTextAsync(filePath, licenseType);
        },
        _ => "FailedToSetProductCommonLicense",
        ex => ex is UnauthorizedAccessException ? $"Access denied. Could not set system product license type." : "Could not set system product license type",
        new { filePath, licenseType });
    }
}
