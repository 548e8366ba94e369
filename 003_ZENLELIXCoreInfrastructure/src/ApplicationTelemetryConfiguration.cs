/*
 * Holds telemetry and storage settings: two name strings that reject null, feature switches, and
 * buffer and interval values with defaults. RootDirectoryPath picks the base folder in a fixed
 * order: a test-output folder first, then the application base directory when roaming is off, else
 * %AppData% joined with the directory name and application name.
 */
namespace ZENLELIX.Core.Infrastructure;
public class ApplicationTelemetryConfiguration
{

    private string TestOutputFolderName { get; } = "TestOutput";

    private string _applicationDirectoryName;
    public string ApplicationDirectoryName
    {
        get { return _applicationDirectoryName; }
        set
        {
            // Assigning null throws, but the backing field starts null, so reading before any
            // assignment returns null.
            _applicationDirectoryName = value ??
                                        throw new ArgumentNullException(nameof(ApplicationDirectoryName),
                                            $"{nameof(ApplicationDirectoryName)} cannot be null.");
        }
    }

    private string _applicationName;
    public string ApplicationName
    {
        get { return _applicationName; }
        set
        {
            _applicationName = value ??
                               throw new ArgumentNullException(nameof(ApplicationName),
                                   $"{nameof(ApplicationName)} cannot be null.");
        }
    }



    internal string RootDirectoryPath
    {
        get
        {
            if (IsTestEnvironment)
            {
                // This is isolation from UseRoamingFolder attribute
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TestOutputFolderName);
            }

            if (UseRoamingFolder == false)
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }

            // Path.Combine throws ArgumentNullException here if either name was never assigned.
            // For example, "Acme" and "Tool" give %AppData%\Acme\Tool.
            return Path.Combine(Environment.ExpandEnvironmentVariables("%AppData%"), ApplicationDirectoryName,
                ApplicationName);
        }
    }

    public bool IsTestEnvironment { get; set; } = false;

    public bool UseRoamingFolder { get; set; } = false;

    public bool IsStateMachineTrackerEnabled { get; set; } = false;

    public bool IsApplicationInsightsEnabled { get; set; } = false;

    public bool IsApplicationInsightsLoggingEnabled { get; set; } = false;

    public int MaxTelemetryBufferCapacity { get; set; } = 500;

    public TimeSpan SendingInterval { get; set; } = TimeSpan.FromSeconds(30);
}
