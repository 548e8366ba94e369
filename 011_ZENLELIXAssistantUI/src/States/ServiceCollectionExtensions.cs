/*
 * Registers one preset starting state per state type, so each view model that takes an
 * IStateInitializer<T> starts its state machine in a known state. Each initializer is registered
 * as a single instance, and every consumer that resolves it gets that same object.
 */
using ZENLELIX.Assistant.UI.States.Application;
using ZENLELIX.Assistant.UI.States.AutoUpgrade;
using ZENLELIX.Assistant.UI.States.Authentication;
using ZENLELIX.Assistant.UI.States.PersonalAccessToken;
using ZENLELIX.Assistant.UI.States.Product;
using ZENLELIX.Assistant.UI.States.Products;
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Assistant.UI.States;

internal static class ServiceCollectionExtensions
{
    public static IServiceCollection AddViewModelsStateInitializers(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<IStateInitializer<AvailableProductState>>(new StateInitializer<AvailableProductState>(AvailableProductState.Available));
        serviceCollection.AddSingleton<IStateInitializer<InstalledProductState>>(new StateInitializer<InstalledProductState>(InstalledProductState.Installed));
        serviceCollection.AddSingleton<IStateInitializer<AutoUpgradeState>>(new StateInitializer<AutoUpgradeState>(AutoUpgradeState.Idle));
        serviceCollection.AddSingleton<IStateInitializer<AuthenticationState>>(new StateInitializer<AuthenticationState>(AuthenticationState.Idle));
        serviceCollection.AddSingleton<IStateInitializer<ProductsState>>(new StateInitializer<ProductsState>(ProductsState.None));
        serviceCollection.AddSingleton<IStateInitializer<ApplicationState>>(new StateInitializer<ApplicationState>(ApplicationState.Authentication));
        // PersonalAccessTokenViewModel reads this value, so its machine and State property both
        // start at NotAvailable, where Found, NotFound, ReadFailed and Edit are permitted.
        serviceCollection.AddSingleton<IStateInitializer<PersonalAccessTokenState>>(new StateInitializer<PersonalAccessTokenState>(PersonalAccessTokenState.NotAvailable));

        // Returned so further registrations can be chained.
        return serviceCollection;
    }
}
