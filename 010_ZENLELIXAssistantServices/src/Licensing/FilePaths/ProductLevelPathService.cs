/*
 * Builds the paths of the Level.txt files that hold a product's level, one per user under local
 * application data and one shared by the machine. The shared file is either in the product's
 * install folder, found through the "Install Path" registry value under the product's registry
 * path, or under common application data. The caller's CommonLevelFileLocation picks which one,
 * and any other location gives an empty path.
 */
using ZENLELIX.Core.Utilities.RegistryPathFinding;


namespace ZENLELIX.Assistant.Services.Licensing.FilePaths;

internal class ProductLevelPathService : IProductLevelPathService
{
    private const string INSTALL_PATH_REG_KEY = "Install Path";
    private const string COMPANY_FOLDER = "Contoso Engineering";
    private const string LEVEL_FILENAME = "Level.txt";

    /// <summary>
    /// Both base folders are worked out once, when the type is first used.
    /// </summary>
    private static string USER_LEVEL_BASE_LOCATION = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), COMPANY_FOLDER);

    private static string
        COMMON_LEVEL_PROGRAM_DATA_BASE_LOCATION = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), COMPANY_FOLDER);

    private IRegistryPathFinder _registryPathFinder;

    public ProductLevelPathService(IRegistryPathFinder _registryPathFinder)
    {
        this._registryPathFinder = _registryPathFinder;
    }

    private string GetCommonRegistryLevelFilePath(string registryPath)
    {
        return Path.Combine(
            _registryPathFinder.GetLocalMachineKeyValue(registryPath, INSTALL_PATH_REG_KEY), LEVEL_FILENAME);
    }

    private static string GetCommonProgramDataLevelFilePath(string productName, string majorVersion)
    {
        return Path.Combine(COMMON_LEVEL_PROGRAM_DATA_BASE_LOCATION, $"{productName} {majorVersion}", LEVEL_FILENAME);
    }

    public string GetUserLevelFilePath(string productName, string majorVersion)
    {
        // Product name and major version form a single folder name, so "Designer" and "5" give
        // ...\Designer 5\Level.txt.
        return Path.Combine(USER_LEVEL_BASE_LOCATION, $"{productName} {majorVersion}", LEVEL_FILENAME);
    }

    public string GetCommonLevelFilePath(
        string productName, string majorVersion, string productRegistryPath, ZENLELIX.Assistant.Entities.CommonLevelFileLocation commonLevelFileLocation)
    {
        // An empty path makes File.Exists return false in ReadProductLevelAsync, so that read
        // treats the common level as absent.
        return commonLevelFileLocation switch
        {
            ZENLELIX.Assistant.Entities.CommonLevelFileLocation.ApplicationFolder => GetCommonRegistryLevelFilePath(productRegistryPath),
            ZENLELIX.Assistant.Entities.CommonLevelFileLocation.ProgramDataFolder => GetCommonProgramDataLevelFilePath(
                productName, majorVersion),
            _ => string.Empty
        };
    }
}
