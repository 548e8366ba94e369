/*
 * Comparison operator of a condition. ConditionsValidator turns each member into a test on the
 * sign of CompareTo between the registry value and ValueData, whether those are versions, integers
 * or strings.
 */
namespace ZENLELIX.Installer.Services.Dependencies.Entities;

/// <summary>
/// Members are matched by name in JSON, so their order can change but their names cannot.
/// </summary>
internal enum RunIf
{
    /// <summary>
    /// Run if the value of RegistryValue in RegistryKey &lt; Data, behavior for string values is undefined.
    /// </summary>
    LessThan,

    /// <summary>
    /// Run if the value of RegistryValue in RegistryKey &gt; Data, behavior for string values is undefined.
    /// </summary>
    GreaterThan,

    /// <summary>
    /// Run if the value of RegistryValue in RegistryKey == Data.
    /// </summary>
    Equal,

    /// <summary>
    /// Run if the value of RegistryValue in RegistryKey != Data.
    /// </summary>
    NotEqual,

    /// <summary>
    /// Run if the value of RegistryValue in RegistryKey &gt;= Data, behavior for string values is undefined.
    /// </summary>
    GreaterThanEqual,

    /// <summary>
    /// Run if the value of RegistryValue in RegistryKey &lt;= Data, behavior for string values is undefined.
    /// </summary>
    LessThanEqual
}
