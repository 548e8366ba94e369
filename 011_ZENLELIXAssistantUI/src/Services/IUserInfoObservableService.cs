/*
 * Read-only user and license details, with flags for install permission and for whether the parent
 * license matches the company.
 */
namespace ZENLELIX.Assistant.UI.Services
{
    public interface IUserInfoObservableService
    {
        bool CanInstall { get; }
        string? CompanyName { get; }
        string? CustomerLicense { get; }
        string? ContactName { get; }
        bool IsParentLicenseMatchCompany { get; }
    }
}
