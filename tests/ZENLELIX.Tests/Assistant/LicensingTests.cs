/*
 * Checks how level and licence mode are chosen between a per-user file, a common file and a
 * default, that written values read back, and where the common level file lies. Files are made in
 * a temporary folder, and each test gets its own instance, and with it its own host and folder.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Entities.Enums;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.Licensing;
using ZENLELIX.Assistant.Services.Licensing.FilePaths;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Assistant;

public class LicensingTests
{
    private readonly ServiceProvider _services = AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"));
    private readonly string _directory = Directory.CreateTempSubdirectory("zenlelix-licensing-").FullName;

    private string FileWith(string name, string? content)
    {
        var path = Path.Combine(_directory, name);
        // A null content creates nothing, so the returned path names a missing file.
        if (content != null)
        {
            File.WriteAllText(path, content);
        }
        return path;
    }

    /// <summary>
    /// A missing user file and a user file saying "none" both leave the common level in force and
    /// report the user level as "none". With both files missing, the level is empty and its source
    /// is None, and the missing common file reads as empty.
    /// </summary>
    [Theory]
    [InlineData("Expert", "Basic", "Basic", ProductLevelSource.User, "Basic")]
    [InlineData("Expert", "none", "Expert", ProductLevelSource.System, "none")]
    [InlineData("Expert", null, "Expert", ProductLevelSource.System, "none")]
    [InlineData(null, null, "", ProductLevelSource.None, "none")]
    public async Task Level_of_the_user_file_wins_over_the_common_file(string? common, string? user, string applicable, ProductLevelSource source, string userLevel)
    {
        var level = await _services.GetRequiredService<IProductLevelService>()
            .ReadProductLevelAsync(FileWith("user-level.txt", user), FileWith("common-level.txt", common));

        Assert.Equal((applicable, source, userLevel, common ?? ""), (level.ApplicableLevel, level.ApplicableLevelSource, level.UserLevel, level.CommonLevel));
    }

    /// <summary>
    /// "Undefined" counts as no value in either file. It passes the choice on to the common file
    /// or, from there, to the default "Cloud".
    /// </summary>
    [Theory]
    [InlineData("Network", "Standalone", "Standalone", ProductLicenseSource.User)]
    [InlineData("Network", "Undefined", "Network", ProductLicenseSource.System)]
    [InlineData("Undefined", null, "Cloud", ProductLicenseSource.Default)]
    [InlineData(null, null, "Cloud", ProductLicenseSource.Default)]
    public async Task Licence_mode_of_the_user_file_wins_over_the_common_file_and_the_default(string? common, string? user, string applicable, ProductLicenseSource source)
    {
        var license = await _services.GetRequiredService<IProductLicenseService>()
            .ReadProductLicenseAsync(FileWith("user-license.txt", user), FileWith("common-license.txt", common), "Cloud");

        Assert.Equal((applicable, source), (license.ApplicableLicenseType, license.ApplicableLicenseSource));
    }

    [Fact]
    public async Task Written_level_and_licence_mode_are_read_back()
    {
        // Neither folder exists yet, so the reads below succeed only if both writes created them.
        var levelPath = Path.Combine(_directory, "Product 5", "Level.txt");
        var licensePath = Path.Combine(_directory, "Product", "5", "LicenseMode.txt");
        var levels = _services.GetRequiredService<IProductLevelService>();
        var licenses = _services.GetRequiredService<IProductLicenseService>();

        Assert.True((await levels.WriteProductLevelAsync(levelPath, "Advanced")).IsSuccess);
        Assert.True((await licenses.WriteProductLicenseAsync(licensePath, "Network")).IsSuccess);

        // The common path names a missing file, so the value can only come from the written file.
        Assert.Equal("Advanced", (await levels.ReadProductLevelAsync(levelPath, FileWith("none", null))).ApplicableLevel);
        Assert.Equal("Network", (await licenses.ReadProductLicenseAsync(licensePath, FileWith("none", null), "Cloud")).ApplicableLicenseType);
    }

    [Fact]
    public void Common_level_file_follows_the_catalogue_location()
    {
        var paths = _services.GetRequiredService<IProductLevelPathService>();

        // The path is a fixed vendor folder under CommonApplicationData, then product name and
        // major version joined by a space ("Tool" and "5" give "Tool 5"), then Level.txt. The
        // registry key plays no part here, and NotSet gives an empty path.
        Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Engineering", "Tool 5", "Level.txt"),
            paths.GetCommonLevelFilePath("Tool", "5", "SOFTWARE\\Tool", CommonLevelFileLocation.ProgramDataFolder));
        Assert.Equal(string.Empty, paths.GetCommonLevelFilePath("Tool", "5", "SOFTWARE\\Tool", CommonLevelFileLocation.NotSet));
    }
}
