/*
 * Contract for deciding from a condition list whether a dependency installs.
 */
using ZENLELIX.Installer.Services.Dependencies.Entities;

namespace ZENLELIX.Installer.Services.Dependencies;

internal interface IConditionsValidator
{
    bool ShouldInstall(List<Condition> conditions);
}
