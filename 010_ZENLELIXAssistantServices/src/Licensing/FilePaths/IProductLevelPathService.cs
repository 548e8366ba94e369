/*
 * Declares how to get a per-user or common product level file path for a product and major
 * version.
 */
using ZENLELIX.Assistant.Entities;

namespace ZENLELIX.Assistant.Services.Licensing.FilePaths;

public interface IProductLevelPathService
{
    string GetUserLevelFilePath(string productName, string majorVersion);
    string GetCommonLevelFilePath(string productName, string majorVersion, string productRegistryPath, CommonLevelFileLocation commonLevelFileLocation);
}
