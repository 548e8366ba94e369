using System.Globalization;
using System.Reflection;

namespace ZENLELIX.Core.Infrastructure.Monitoring;

internal class MonitoringUtils
{
    internal static string GetSdkVersion(string versionPrefix)
    {
        var assemblyVersion = new Version(typeof(MonitoringUtils).GetTypeInfo().Assembly
            .GetCustomAttributes<AssemblyFileVersionAttribute>().First().Version);
        var patch = assemblyVersion.Revision.ToString(CultureInfo.InvariantCulture);

        return versionPrefix + assemblyVersion.ToString(3) + "-" + patch;
    }
}
