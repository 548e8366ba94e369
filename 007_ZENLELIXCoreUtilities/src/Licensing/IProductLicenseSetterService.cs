/*
 * Contract for writing a license type string to a file, returning a Result.
 */
using FluentResults;

namespace ZENLELIX.Core.Utilities.Licensing;

public interface IProductLicenseSetterService
{
    Task<Result> WriteProductLicenseAsync(string filePath, string licenseType);
}
