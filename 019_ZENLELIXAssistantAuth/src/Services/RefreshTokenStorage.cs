/*
 * Persists the Auth0 refresh token in a file named storage.txt under the application base path,
 * using IProtectedFile for the actual read, write and clear. Every write and read first sends a
 * telemetry event naming the file path. Each file operation runs inside resultProvider.TryAsync
 * with its own error code and message, so callers get a Result instead of the raw value.
 * AuthenticationService treats a failed read as there being no stored token.
 */
using ZENLELIX.Assistant.Auth.Interfaces;
using ZENLELIX.Assistant.Settings;

using ZENLELIX.Core.Infrastructure.FileProtection;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;

using FluentResults;

namespace ZENLELIX.Assistant.Auth.Services;

internal class RefreshTokenStorage : IRefreshTokenStorage
{
    /// <summary>
    /// One fixed path shared by all instances, so every reader and writer works on the same token
    /// file.
    /// </summary>
    private static string FILE_PATH = Path.Combine(Paths.BasePath, "storage.txt");
    private readonly IResultProvider resultProvider;
    private readonly ITelemetryEngine telemetryEngine;
    private readonly IProtectedFile protectedFile;

    public RefreshTokenStorage(IResultProvider _resultProvider, ITelemetryEngine _telemetryEngine, IProtectedFile _protectedFile)
    {
        resultProvider = _resultProvider;
        telemetryEngine = _telemetryEngine;
        protectedFile = _protectedFile;
    }

    public async Task<Result> WriteAsync(string refreshToken)
    {
        telemetryEngine.TrackEvent("RefreshTokenStorageWriteAsync", new Dictionary<string, string>
        {
            { nameof(FILE_PATH), FILE_PATH}
        });

        return await resultProvider.TryAsync(async () => await protectedFile.WriteAsync(FILE_PATH, refreshToken), "FailedToWriteRefreshToken", "Could not write refresh token");
    }

    public async Task<Result<string>> ReadAsync()
    {
        telemetryEngine.TrackEvent("RefreshTokenStorageReadAsync", new Dictionary<string, string>
        {
            { nameof(FILE_PATH), FILE_PATH}
        });

        // A missing file fails here without calling IProtectedFile; this is the normal case before
        // the first login.
        if (!File.Exists(FILE_PATH))
        {
            return Result.Fail("File " + FILE_PATH + " not found");
        }

        return await resultProvider.TryAsync(async () => await protectedFile.ReadAsync(FILE_PATH), "FailedToReadRefreshToken", "Could not read refresh token");
    }

    /// <inheritdoc />
    public async Task<Result> ClearAsync() => await resultProvider.TryAsync(async () => await protectedFile.Clear(FILE_PATH),
                                                                            "FailedToClearRefreshToken",
                                                                            "Could not clear refresh token storage");
}
