/*
 * States of fetching the product list: none, fetching, fetched, empty, or failed.
 */
namespace ZENLELIX.Assistant.UI.States.Products;

public enum ProductsState
{
    None,
    DataFetched,
    FetchingData,
    NoDataFetched,
    DataFetchFailed
}
