/*
 * Base view model for one product card. Each instance follows the application theme and the
 * progress of the installation it owns, taking both from messages on the shared weak messenger.
 * Subclasses decide which progress messages are theirs through HasProcessId, and react to a new
 * Product through the parameterless OnProductChanged hook.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.UI.Messages;
using ZENLELIX.Assistant.UI.Models;

namespace ZENLELIX.Assistant.UI.ViewModels.Product
{
    public abstract partial class ProductViewModelBase : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a Product property from this field; NotNull lets callers use the
        /// property without null checks.
        /// </summary>
        [ObservableProperty, NotNull]
        public ProductModel? _product = new();

        /// <summary>
        /// This is the theme at construction time; after that, only ThemeChanged messages update
        /// it.
        /// </summary>
        [ObservableProperty]
        protected ThemeType _themeType = ThemeSelectionModel.CurrentTheme.ThemeType;

        [ObservableProperty]
        protected InstallationProgressModel _installationProgress = new();

        protected ProductViewModelBase()
        {
            // The theme property is set through the dispatcher because views bind to it and the
            // message may arrive on another thread.
            WeakReferenceMessenger.Default.Register<ThemeChanged>(this, (recipient, message) =>
            {
                Application.Current.Dispatcher.Invoke(() => ThemeType = message.NewThemeType);
            });

            WeakReferenceMessenger.Default.Register<Progress>(this, (recipient, message) =>
            {
                // Every instance gets every Progress message, so each one ignores any message
                // whose installation process id it does not own.
                if (HasProcessId(message.InstallationProcessId) is false)
                {
                    return;
                }

                // The fields of the existing progress model are overwritten in place, so bindings
                // to InstallationProgress keep the same object.
                InstallationProgress.InstallationStep = message.InstallationStep;
                InstallationProgress.HasInstallationProgress = message.HasInstallationProgress;
                InstallationProgress.InstallationProgress = message.InstallationProgress;
                InstallationProgress.InstallationStepPhase = message.InstallationPhase;
            });
        }

        protected virtual void OnProductChanged()
        {
        }

        /// <summary>
        /// The toolkit calls this when Product changes. It forwards to the virtual hook so
        /// subclasses can override without the partial signature.
        /// </summary>
        partial void OnProductChanged(ProductModel? value)
        {
            OnProductChanged();
        }

        protected abstract bool HasProcessId(string processId);
        public abstract bool IsIdle();
        public abstract bool IsCompleted();
    }
}
