/*
 * Declares async reading of product level info from a user level file and a common level file, on
 * top of the inherited setter operations.
 */
using ZENLELIX.Assistant.Services.Licensing.Entities;
using ZENLELIX.Core.Utilities.Licensing;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.Licensing;

public interface IProductLevelService : IProductLevelSetterService
{
    Task<ProductLevelInfo> ReadProductLevelAsync(string userLevelFilePath, string commonLevelFilePath);
}
