/*
 * Fetches the product catalog with a GET on the HttpClient's configured base address, since the
 * relative URI is empty, and deserializes the body into ZenlelixProductsApiModel. AutoMapper then
 * turns the whole model into a ProductsOwner and its product list into Product entities. A
 * non-success status makes GetFromJsonAsync throw HttpRequestException.
 */
using System.Net.Http.Json;
using AutoMapper;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient;

internal class AllProductsServiceClient : IAllProductsServiceClient
{
  private readonly HttpClient _httpClient;
  private readonly IMapper _mapper;

  public AllProductsServiceClient(HttpClient _httpClient, IMapper _mapper)
  {
    this._httpClient = _httpClient;
    this._mapper = _mapper;
  }

  public async Task<ProductServiceResult> GetAsync(CancellationToken ct = default)
  {
    var productsmodel = await _httpClient.GetFromJsonAsync<ZenlelixProductsApiModel>(string.Empty, ct);

    var productsOwner = _mapper.Map<ProductsOwner>(productsmodel);

    return new ProductServiceResult(_mapper.Map<List<Product>>(productsmodel!.Products), productsOwner);
  }
}
