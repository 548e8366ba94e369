/*
 * Loads a product list through a Stateless state machine and exposes it for binding. Subclasses
 * supply GetProducts and InitializeProductViewModels. Entering FetchingData runs the fetch, which
 * moves the machine to DataFetched, DataFetchFailed or NoDataFetched, and Refresh from any of
 * these fetches again. Each transition is copied into State on the UI thread. State changes
 * re-evaluate both commands, which also require every product to be idle.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.UI.States.Products;
using ZENLELIX.Assistant.UI.ViewModels.Product;
using FluentResults;
using Stateless;

namespace ZENLELIX.Assistant.UI.ViewModels.Products;

public abstract partial class ProductsViewModelBase<T> : ObservableObject where T : ProductViewModelBase
{
    private readonly IActiveClientDiscoveryService _activeClientDiscoveryService;
    private readonly IProductViewModelFactory _productViewModelFactory;
    /// <summary>
    /// Starts in None. StartFetchingData is permitted only from None, so InitializeProductsCommand
    /// can run once; after that only Refresh fetches.
    /// </summary>
    private readonly StateMachine<ProductsState, ProductsTrigger> _stateMachine = new(ProductsState.None);

    public ObservableCollection<T> Products { get; set; } = new();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(InitializeProductsCommand))]
    [NotifyCanExecuteChangedFor(nameof(RefreshProductsCommand))]
    private ProductsState _state;

    [ObservableProperty] private IUserInfoObservableService _userInfoService;
    [ObservableProperty] private T? _selectedProduct;

    public IAsyncRelayCommand InitializeProductsCommand { get; }
    public IAsyncRelayCommand RefreshProductsCommand { get; }

    public ProductsViewModelBase(
        IActiveClientDiscoveryService activeClientDiscoveryService,
        IProductViewModelFactory productViewModelFactory,
        IStateMachineTracker<ProductsState, ProductsTrigger> stateMachineTracker,
        IUserInfoObservableService userInfoService)
    {
        stateMachineTracker.Track(_stateMachine);

        _activeClientDiscoveryService = activeClientDiscoveryService;
        _productViewModelFactory = productViewModelFactory;
        _userInfoService = userInfoService;

        _stateMachine.Configure(ProductsState.None)
            .Permit(ProductsTrigger.StartFetchingData, ProductsState.FetchingData);

        _stateMachine.Configure(ProductsState.FetchingData)
            .OnEntryAsync(GetProductsInternalAsync)
            .Permit(ProductsTrigger.SuccessfulFetch, ProductsState.DataFetched)
            .Permit(ProductsTrigger.FailedFetch, ProductsState.DataFetchFailed)
            .Permit(ProductsTrigger.NoDataFetch, ProductsState.NoDataFetched);

        _stateMachine.Configure(ProductsState.NoDataFetched)
            .Permit(ProductsTrigger.Refresh, ProductsState.FetchingData);

        _stateMachine.Configure(ProductsState.DataFetchFailed)
            .Permit(ProductsTrigger.Refresh, ProductsState.FetchingData);

        _stateMachine.Configure(ProductsState.DataFetched)
            .Permit(ProductsTrigger.Refresh, ProductsState.FetchingData);

        // Transitions can fire after awaits off the UI thread, so State is set through the
        // dispatcher. Setting it raises CanExecuteChanged for both commands.
        _stateMachine.OnTransitioned(transition =>
        {
            Application.Current.Dispatcher.Invoke(() => State = transition.Destination);
        });

        _stateMachine.Activate();

        // For example, in DataFetched CanFire(StartFetchingData) is false, so Initialize is
        // disabled, while Refresh is enabled if every product reports IsIdle().
        InitializeProductsCommand = new AsyncRelayCommand(
            async () => { await _stateMachine.TryChangeStateAsync(ProductsTrigger.StartFetchingData); },
            () => _stateMachine.CanFire(ProductsTrigger.StartFetchingData) && Products.All(p => p.IsIdle()));


        RefreshProductsCommand = new AsyncRelayCommand(
            async () => { await _stateMachine.TryChangeStateAsync(ProductsTrigger.Refresh); },
            () => _stateMachine.CanFire(ProductsTrigger.Refresh) && Products.All(p => p.IsIdle()));

        // A product state change can change IsIdle(), so Refresh's CanExecute is re-evaluated on
        // each ProductStateChanged message.
        WeakReferenceMessenger.Default.Register<ProductStateChanged>(this,
            (recipient, message) => { RefreshProductsCommand.NotifyCanExecuteChanged(); });
    }

    /// <summary>
    /// A failed Result sends the machine to DataFetchFailed, and an empty list sends it to
    /// NoDataFetched.
    /// </summary>
    protected abstract Task<Result<List<Entities.Product>>> GetProducts();
    /// <summary>
    /// Called on the UI thread right after Products is cleared and before SuccessfulFetch fires.
    /// </summary>
    protected abstract void InitializeProductViewModels(List<Entities.Product> products);

    /// <summary>
    /// Entry action of FetchingData, run each time that state is entered, including on every
    /// Refresh.
    /// </summary>
    private async Task GetProductsInternalAsync()
    {
        var products = await GetProducts();

        if (products.IsFailed)
        {
            _stateMachine.TryChangeState(ProductsTrigger.FailedFetch);
            return;
        }


        if (products.Value.Count == 0)
        {
            _stateMachine.TryChangeState(ProductsTrigger.NoDataFetch);
            return;
        }

        // Invoke is synchronous, so Products is rebuilt on the UI thread before the state becomes
        // DataFetched.
        Application.Current.Dispatcher.Invoke(() =>
        {
            Products.Clear();
            InitializeProductViewModels(products.Value);
        });

        _stateMachine.TryChangeState(ProductsTrigger.SuccessfulFetch);

        //Request active statues after we successfully fetch products.
        await _activeClientDiscoveryService.RequestActiveClientStatuses();
    }
}
