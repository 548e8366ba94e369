/*
 * Checks how ConditionsValidator decides from registry conditions whether to install, using a fake
 * registry that answers only GetKeyValue.
 */
using Microsoft.Extensions.Logging.Abstractions;
using ZENLELIX.Core.Utilities.RegistryPathFinding;
using ZENLELIX.Installer.Services.Dependencies;
using ZENLELIX.Installer.Services.Dependencies.Entities;

namespace ZENLELIX.Tests.Installer;

public class ConditionsValidatorTests
{
    /// <summary>
    /// Values are keyed as the path, a bar, then the value name; every other lookup throws, so a
    /// test fails if the validator reaches for one.
    /// </summary>
    private sealed class Registry(Dictionary<string, string?> _values) : IRegistryPathFinder
    {
        public string GetKeyValue(string path, string key) => _values[path + "|" + key]!;
        public bool HasPathLocalMachine(string path) => throw new NotSupportedException();
        public string GetLocalMachineKeyValue(string path, string key) => throw new NotSupportedException();
        public string[] GetLocalMachineKeyValueNames(string path) => throw new NotSupportedException();
        public bool HasKeyValueLocalMachine(string path, string key, string value) => throw new NotSupportedException();
    }

    private static bool ShouldInstall(string? registryValue, string runIf, string valueData)
    {
        var validator = new ConditionsValidator(new Registry(new() { ["HKEY_LOCAL_MACHINE\\Key|Value"] = registryValue }), NullLogger<ConditionsValidator>.Instance);
        // The run condition arrives as text so InlineData can name it; Enum.Parse turns it into
        // RunIf and throws on an unknown name.
        return validator.ShouldInstall([new Condition { RegistryKey = "HKEY_LOCAL_MACHINE\\Key", RegistryValue = "Value", RunIf = Enum.Parse<RunIf>(runIf), ValueData = valueData }]);
    }

    [Theory]
    // versions compare part by part, not as text
    [InlineData("1.2.10", "GreaterThan", "1.2.9", true)]
    [InlineData("v2.0", "LessThan", "v10.0", true)]
    [InlineData("14.3.1", "GreaterThanEqual", "14.3.1", true)]
    // whole numbers compare as numbers
    [InlineData("9", "LessThan", "10", true)]
    [InlineData("10", "LessThanEqual", "9", false)]
    // anything else compares as text
    [InlineData("beta", "Equal", "beta", true)]
    [InlineData("beta", "NotEqual", "beta", false)]
    // a value that is not there never blocks the installation
    [InlineData(null, "Equal", "1.0", true)]
    public void Compares_the_registry_value_with_the_condition(string? registryValue, string runIf, string valueData, bool expected)
    {
        // As text "1.2.10" would sort before "1.2.9", but compared part by part 10 beats 9;
        // likewise "v2.0" is less than "v10.0" with the leading v accepted, and "9" is less than
        // "10" as a number.
        Assert.Equal(expected, ShouldInstall(registryValue, runIf, valueData));
    }

    [Fact]
    public void Every_condition_must_hold_and_none_means_install()
    {
        var validator = new ConditionsValidator(new Registry(new() { ["K|A"] = "1.0", ["K|B"] = "2.0" }), NullLogger<ConditionsValidator>.Instance);

        Assert.True(validator.ShouldInstall([]));
        // The first condition holds because 1.0 equals 1.0, but 2.0 is not less than 2.0, so the
        // whole answer is false.
        Assert.False(validator.ShouldInstall([
            new Condition { RegistryKey = "K", RegistryValue = "A", RunIf = RunIf.Equal, ValueData = "1.0" },
            new Condition { RegistryKey = "K", RegistryValue = "B", RunIf = RunIf.LessThan, ValueData = "2.0" },
        ]));
    }
}
