/*
 * Registers the installer's services in a dependency-injection container: every installation step,
 * the helpers the steps rely on, two typed HTTP clients and the native installer services. Steps
 * are transient and keyed by IInstallationStep closed over the step's parameter type, plus the
 * output type for the download step. A runner therefore asks for the interface that matches the
 * parameters it holds and gets a new step instance each time. Settings for both HTTP clients are
 * read from IOptions when a client is created, so those option types must be registered before
 * either client is resolved.
 */
using ZENLELIX.Installer.Services.Installation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using ZENLELIX.Core.Infrastructure.Resiliance;
using ZENLELIX.Installer.Settings;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using ZENLELIX.Installer.Services.InstallationSteps.ExtractExe;
using ZENLELIX.Core.Utilities.Extensions.DependencyInjection;
using ZENLELIX.Installer.Services.InstallationSteps.InstallDependencies;
using ZENLELIX.Installer.Services.InstallationSteps.InstallMsi;
using ZENLELIX.Installer.Services.InstallationSteps.DownloadExe;
using ZENLELIX.Installer.Services.Dependencies;
using ZENLELIX.Installer.Native.Extensions.DependencyInjection;
using ZENLELIX.Installer.Services.InstallationSteps.UninstallMsi;
using ZENLELIX.Installer.Services.InstallationSteps.WaitingForOtherInstallations;
using ZENLELIX.Installer.Services.InstallationSteps.FileManagement;

namespace ZENLELIX.Installer.Services.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddZenlelixInstallerInfrastructureServices(this IServiceCollection serviceCollection)
        {
            // Installation steps
            serviceCollection.AddTransient<IInstallationStep<ExtractExeStepParameters>, ExtractExeStep>();
            serviceCollection.AddTransient<IInstallationStep<InstallDependenciesStepParameters>, InstallDependenciesStep>();
            serviceCollection.AddTransient<IInstallationStep<InstallMsiStepParameters>, InstallMsiStep>();
            serviceCollection.AddTransient<IInstallationStep<DownloadExeStepParameters, DownloadExeStepOutput>, DownloadExeStep>();
            serviceCollection.AddTransient<IInstallationStep<UninstallMsiStepParameters>, UninstallMsiStep>();
            serviceCollection.AddTransient<IInstallationStep<UninstallApplicationStepParameters>, UninstallApplicationStep>();
            serviceCollection.AddTransient<IInstallationStep<WaitForOtherInternalInstallationsStepParameters>, WaitForOtherInternalInstallationsStep>();
            serviceCollection.AddTransient<IInstallationStep<WaitForOtherExternalInstallationsStepParameters>, WaitForOtherExternalInstallationsStep>();
            serviceCollection.AddTransient<IInstallationStep<CleanInstallationFilesStepParameters>, CleanInstallationFilesStep>();
            serviceCollection.AddTransient<IInstallationStep<PrepareInstallationDirectoriesStepParameters>, PrepareInstallationDirectoriesStep>();

			// Command execution, registry path lookup and file download helpers, which the steps
			// above depend on, for example ExtractExeStep on the command executor and
			// DownloadExeStep on the file downloader.
			serviceCollection.AddCommandExecutor();
            serviceCollection.AddRegistryPathFinder();
            serviceCollection.AddFileDownloader();

            serviceCollection.AddProductLicenseSetterService();
            serviceCollection.AddProductLevelSetterService();

            serviceCollection.AddSingleton<IProductInstallerService, ProductInstallerService>();

            // Typed client for ProductInstallerService. The timeout is taken in whole seconds from
            // ProductDownloadServiceClientSettings, so TimeoutSeconds 30 gives a 30-second
            // timeout, and requests go through the retry policy.
            serviceCollection.AddHttpClient<IProductInstallerService, ProductInstallerService>((serviceProvider, client) =>
            {
                var settings = serviceProvider.GetRequiredService<IOptions<ProductDownloadServiceClientSettings>>().Value;
                client.Timeout = TimeSpan.FromSeconds(settings.TimeoutSeconds);
            }).AddRetryPolicy();

            serviceCollection.AddTransient<IInstallationDependenciesService, InstallationDependenciesService>();
            serviceCollection.AddTransient<IConditionsValidator, ConditionsValidator>();

            serviceCollection.AddHttpClient<IInstallationDependenciesService, InstallationDependenciesService>((serviceProvider, client) =>
            {
                var settings = serviceProvider.GetRequiredService<IOptions<DependenciesServiceClientSettings>>().Value;
                // new Uri with a single string needs an absolute address, so a relative BaseUri
                // throws UriFormatException when this client is created. Any relative request URI
                // sent with this client resolves against this base.
                client.BaseAddress = new Uri(settings.BaseUri);
                client.Timeout = TimeSpan.FromSeconds(settings.TimeoutSeconds);
            }).AddRetryPolicy();

            serviceCollection.AddZenlelixInstallerNative();
            // Returns the same collection so further registrations can be chained.
            return serviceCollection;
        }
    }
}
