/*
 * Declares async, cancellable fetching of the available product list, wrapped in a FluentResults
 * result.
 */
using ZENLELIX.Assistant.Entities;
using FluentResults;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.AvailableProductsService;

public interface IAvailableProductsService
{
    Task<Result<List<Product>>> GetAvailableProductsAsync(CancellationToken ct = default);
}
