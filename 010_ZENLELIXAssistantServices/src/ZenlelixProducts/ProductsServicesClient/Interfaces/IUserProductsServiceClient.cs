/*
 * Declares an async, cancellable fetch of the user's product service result, whose products and
 * owner feed the available-products list.
 */
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;

public interface IUserProductsServiceClient
{
    Task<ProductServiceResult> GetAsync(CancellationToken ct = default);
}
