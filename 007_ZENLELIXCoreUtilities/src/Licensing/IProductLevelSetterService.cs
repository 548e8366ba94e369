/*
 * Contract for writing a product level string to a file, returning a Result.
 */
using FluentResults;

namespace ZENLELIX.Core.Utilities.Licensing;

public interface IProductLevelSetterService
{
    Task<Result> WriteProductLevelAsync(string filePath, string level);
}
