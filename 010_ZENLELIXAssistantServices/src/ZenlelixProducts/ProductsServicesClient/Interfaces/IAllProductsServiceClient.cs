/*
 * Declares an async, cancellable fetch of the all-products service result, which carries products
 * and their owner.
 */
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;

public interface IAllProductsServiceClient
{
    Task<ProductServiceResult> GetAsync(CancellationToken ct = default);
}
