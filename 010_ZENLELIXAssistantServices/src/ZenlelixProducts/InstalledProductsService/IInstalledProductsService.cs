/*
 * Declares async, cancellable fetching of the installed product list, wrapped in a FluentResults
 * result.
 */
using ZENLELIX.Assistant.Entities;
using FluentResults;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.InstalledProductsService;
public interface IInstalledProductsService
{
    Task<Result<List<Product>>> GetInstalledProductsAsync(CancellationToken ct = default);
}
