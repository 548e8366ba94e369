/*
 * Polls the local-machine registry every ten seconds for the install state of watched products and
 * publishes RegistryChanged when a state flips. The constructor starts the loop on the thread pool
 * with no cancellation token. AddToWatch stores a product's current state as its baseline, and
 * each tick compares a fresh reading against it.
 */
using System.Collections.Concurrent;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Services.Utilities.Interfaces;
using ZENLELIX.Core.Utilities.RegistryPathFinding;
using Microsoft.Extensions.Logging;


namespace ZENLELIX.Assistant.Services.Utilities;

public class ProductRegistryWatcher : IProductRegistryWatcher
{
    private readonly ILogger<ProductRegistryWatcher> _logger;
    private readonly IRegistryPathFinder _registryPathFinder;
    private readonly IPublisher<RegistryChanged> _publisher;
    private PeriodicTimer _timer = new(TimeSpan.FromSeconds(10));
    /// <summary>
    /// Maps each watched product to its last known install state.
    /// </summary>
    private ConcurrentDictionary<Product, bool> _observedProducts = new();

    public ProductRegistryWatcher(
        ILogger<ProductRegistryWatcher> logger,
        IRegistryPathFinder registryPathFinder,
        IPublisher<RegistryChanged> publisher)
    {
        _logger = logger;
        _registryPathFinder = registryPathFinder;
        _publisher = publisher;
        Task.Run(async () => { await StartAsync(); });
    }

    public void AddToWatch(Product zenlelixProduct)
    {
        // Adding a product that is already watched overwrites its baseline with the current state,
        // so no change event is raised for that difference.
        _observedProducts[zenlelixProduct] = IsProductInstalled(zenlelixProduct);
    }

    public void ClearWatch()
    {
        _observedProducts.Clear();
    }

    private async Task StartAsync(CancellationToken ct = default)
    {
        while (await _timer.WaitForNextTickAsync(ct))
        {
            foreach (var product in _observedProducts)
            {
                try
                {
                    // Example: a product watched as false is now installed, so TryUpdate swaps
                    // false for true and RegistryChanged(product, true) is published once. The
                    // next tick sees true on both sides and stays quiet.
                    bool isInstalled = IsProductInstalled(product.Key);
                    // Updated only while the entry is still watched, so a product that ClearWatch
                    // removed meanwhile is not added back.
                    if (isInstalled != product.Value && _observedProducts.TryUpdate(product.Key, isInstalled, product.Value))
                    {
                        await _publisher.PublishAsync(new RegistryChanged(product.Key, isInstalled));
                        _logger.LogInformation($"Detected product {product.Key.Id} installation state change. New IsInstalledValue {isInstalled}");
                    }
                }
                catch (Exception ex)
                {
                    // One failed lookup or publish must not end the polling loop.
                    _logger.LogError(ex, $"Could not check product {product.Key.Id} installation state");
                }
            }
        }
    }

    public bool IsProductInstalled(Product product)
    {
        // The product counts as installed when the registry path finder returns true for the
        // product's registry key, the value name "Version" and the product's version.
        return _registryPathFinder.HasKeyValueLocalMachine(product.RegistryKey, "Version", product.Version);
    }
}
