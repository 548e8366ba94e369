/*
 * Backs a proxy settings editor: a ProxySettingsEditStart message loads the stored settings into
 * the bound properties, each property change is validated and summarized in ErrorText, and
 * applying stores the settings and then restarts the application. Whether the proxy address is
 * valid depends on UseHttpProxy, so changing that flag revalidates the address. Apply is enabled
 * only while no validation errors are recorded, and cancel publishes ProxySettingsEditEnd.
 */
namespace ZENLELIX.Assistant.UI.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using ZENLELIX.Assistant.Messaging;
    using ZENLELIX.Assistant.Messaging.Messages;
    using ZENLELIX.Assistant.Native;
    using ZENLELIX.Assistant.Services.Proxy;
    using ZENLELIX.Assistant.UI.Extensions;
    using ZENLELIX.Assistant.UI.Services;

    public partial class ProxySettingsViewModel : ObservableValidator
    {
        private readonly IProxySettingsService _proxySettingsService;
        private readonly IPublisher<ProxySettingsEditEnd> _proxySettingsEditEndPublisher;
        private readonly IApplicationRestartScheduler _applicationRestartScheduler;
        private readonly IApplicationShutdownService _applicationShutDownService;

        /// <summary>
        /// NotifyCanExecuteChangedFor makes each edit of these properties re-query
        /// ApplySettingsCommand, whose CanExecute reads HasErrors.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ApplySettingsCommand))]
        private bool _useHttpProxy;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ApplySettingsCommand))]
        [CustomValidation(typeof(ProxySettingsViewModel), nameof(ValidateHttpProxyUri))]
        private string? _httpProxyUri;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ApplySettingsCommand))]
        [MaxLength(100)]
        private string? _httpProxyUserName;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ApplySettingsCommand))]
        private SecureString? _httpProxyPassword;

        /// <summary>
        /// Holds either the newline-joined validation messages or the message from a failed load or
        /// store; null or empty means there is nothing to show.
        /// </summary>
        [ObservableProperty]
        private string? _errorText;

        public ProxySettingsViewModel(
            IProxySettingsService proxySettingsService,
            IPublisher<ProxySettingsEditEnd> proxySettingsEditEndPublisher,
            IApplicationRestartScheduler applicationRestartScheduler,
            IApplicationShutdownService applicationShutDownService)
        {
            _proxySettingsService = proxySettingsService;
            _proxySettingsEditEndPublisher = proxySettingsEditEndPublisher;
            _applicationRestartScheduler = applicationRestartScheduler;
            _applicationShutDownService = applicationShutDownService;

            // Apply stays disabled while any validation error is recorded on this instance.
            ApplySettingsCommand = new AsyncRelayCommand(OnSettingsApplied, () => !this.HasErrors);
            CancelCommand = new AsyncRelayCommand(async () =>
            {
                await _proxySettingsEditEndPublisher.PublishAsync(new ProxySettingsEditEnd());
            });

            // The weak reference messenger does not by itself keep this view model alive through
            // this registration.
            WeakReferenceMessenger.Default.Register<ProxySettingsEditStart>(this, async (recipient, message) =>
            {
                this.ErrorText = string.Empty;
                var httpProxySettingsResult = await _proxySettingsService.GetProxySettingsAsync();

                // On a failed load the editor keeps its previous values and shows the error.
                if (httpProxySettingsResult.IsFailed)
                {
                    Application.Current.Dispatcher.Invoke(() => this.ErrorText = httpProxySettingsResult.Error());
                    return;
                }

                // Property updates go through the application dispatcher, so change notification,
                // validation and command re-query run on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.UseHttpProxy = httpProxySettingsResult.Value.IsEnabled;
                    this.HttpProxyUri = httpProxySettingsResult.Value.Uri?.ToString();
                    this.HttpProxyUserName = httpProxySettingsResult.Value.UserName;
                    this.HttpProxyPassword = httpProxySettingsResult.Value.Password;
                });
            });
        }

        public IAsyncRelayCommand ApplySettingsCommand { get; }
        public IAsyncRelayCommand CancelCommand { get; }

        private async Task OnSettingsApplied()
        {
            // The parse result is ignored: a blank or unparsable address yields a null proxyUri,
            // and that null is what gets stored, for example when the proxy is disabled and the
            // field is empty.
            Uri.TryCreate(this.HttpProxyUri, UriKind.Absolute, out var proxyUri);

            var result = await _proxySettingsService.StoreProxySettingsAsync(
                new
                (
                    this.UseHttpProxy,
                    proxyUri,
                    this.HttpProxyUserName,
                    this.HttpProxyPassword
                ));

            // On success the restart is scheduled before shutdown is requested; on failure the
            // editor stays open and shows the service error.
            if (result.IsSuccess)
            {
                ErrorText = null;
                _applicationRestartScheduler.ScheduleRestart();
                _applicationShutDownService.Shutdown();
                return;
            }

            ErrorText = result.Error();
        }

        public static ValidationResult ValidateHttpProxyUri(string? httpProxyUri, ValidationContext context)
        {
            var instance = (ProxySettingsViewModel)context.ObjectInstance;
            // The flag is read by reflection from the instance carried in the validation context.
            var requiredProxySetting = instance.GetType().GetProperty(nameof(instance.UseHttpProxy))?.GetValue(instance);

            if (requiredProxySetting is bool useProxy &&
                !useProxy ||
                (Uri.TryCreate(httpProxyUri, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult("Invalid HTTP proxy address");
        }

        /// <summary>
        /// Each property change, whether loaded or typed, revalidates that property by reflection
        /// and then rebuilds the error summary.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            var value = this.GetType().GetProperty(e.PropertyName)?.GetValue(this);
            this.ValidateProperty(value, e.PropertyName);

            // Setting ErrorText below raises this method again; returning here keeps that
            // notification from rewriting the summary it just produced.
            if (e.PropertyName is nameof(ErrorText))
            {
                return;
            }

            if (this.HasErrors)
            {
                ErrorText = string.Join(Environment.NewLine, this.GetErrors());

                return;
            }

            ErrorText = null;
        }

        /// <summary>
        /// The address rule reads UseHttpProxy, so toggling it revalidates the address; unchecking
        /// it clears an address error recorded while the proxy was enabled.
        /// </summary>
        partial void OnUseHttpProxyChanged(bool value)
        {
            this.ValidateProperty(this.HttpProxyUri, nameof(this.HttpProxyUri));
        }
    }
}
