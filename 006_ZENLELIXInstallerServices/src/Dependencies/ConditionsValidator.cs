/*
 * Decides whether a dependency should be installed by reading one registry value per condition
 * through the path finder and comparing it with the condition's data. Each comparison first tries
 * to parse both sides as versions, then as versions with every "v" removed, then as integers, and
 * otherwise compares them as strings. The dependency is installed only if every condition passes.
 * A null or empty list, a missing registry value and an unrecognised RunIf all count as passing.
 */
using ZENLELIX.Core.Utilities.RegistryPathFinding;
using ZENLELIX.Installer.Services.Dependencies.Entities;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Services.Dependencies;

internal class ConditionsValidator : IConditionsValidator
{
    private readonly IRegistryPathFinder _registryPathFinder;
    private readonly ILogger<ConditionsValidator> _logger;

    public ConditionsValidator(IRegistryPathFinder _registryPathFinder, ILogger<ConditionsValidator> _logger)
    {
        this._registryPathFinder = _registryPathFinder;
        this._logger = _logger;
    }

    public bool ShouldInstall(List<Condition> conditions)
    {
        // With no conditions to check, the dependency is always installed.
        if (conditions == null || !conditions.Any())
        {
            return true;
        }

        var comparisonResults = conditions.Select(condition =>
        {
            _logger.LogInformation("Getting contition registry value. Path " + condition.RegistryKey + ", Key: " + condition.RegistryValue);
            var registryValue = _registryPathFinder.GetKeyValue(condition.RegistryKey, condition.RegistryValue);
            _logger.LogInformation($"Comparing registry value {registryValue} (from {condition.RegistryKey} {condition.RegistryValue}) with {condition.ValueData} using {condition.RunIf} condition.");
            // A value that cannot be read from the registry counts as a passed condition, so the
            // dependency is still installed.
            if (registryValue == null)
            {
                return true;
            }

            // Example: registry "v1.2" and data "1.3" fail the first parse, but after "v" is
            // stripped they parse as 1.2 and 1.3, so LessThan passes. A bare "5" is not a valid
            // Version and falls through to the integer branch.
            if (Version.TryParse(registryValue, out var registryVersion) && Version.TryParse(condition.ValueData, out var conditionVersion) ||
                    (Version.TryParse(registryValue.Replace("v", string.Empty), out registryVersion) && Version.TryParse(condition.ValueData.Replace("v", string.Empty), out conditionVersion)))
            {
                return IsConditionFulfilled(condition.RunIf, registryVersion, conditionVersion);
            }
            else if (int.TryParse(registryValue, out var registryIntValue) && int.TryParse(condition.ValueData, out var conditionIntValue))
            {
                return IsConditionFulfilled(condition.RunIf, registryIntValue, conditionIntValue);
            }

            // Both sides here are strings, so string.CompareTo decides the order using
            // culture-sensitive rules.
            return IsConditionFulfilled(condition.RunIf, registryValue, condition.ValueData);
        });
        _logger.LogInformation("Comparison results " + string.Join(',', comparisonResults));
        return comparisonResults.All(conditionResult => conditionResult);
    }

    /// <summary>
    /// Maps each RunIf to the sign of CompareTo. Both arguments must be the same runtime type,
    /// which every caller above guarantees.
    /// </summary>
    private bool IsConditionFulfilled(RunIf condition, IComparable registryValue, IComparable conditionValue)
    {
        return condition switch
        {
            RunIf.LessThan => registryValue.CompareTo(conditionValue) < 0,
            RunIf.LessThanEqual => registryValue.CompareTo(conditionValue) <= 0,
            RunIf.GreaterThan => registryValue.CompareTo(conditionValue) > 0,
            RunIf.GreaterThanEqual => registryValue.CompareTo(conditionValue) >= 0,
            RunIf.Equal => registryValue.CompareTo(conditionValue) == 0,
            RunIf.NotEqual => registryValue.CompareTo(conditionValue) != 0,
            _ => true
        };
    }
}
