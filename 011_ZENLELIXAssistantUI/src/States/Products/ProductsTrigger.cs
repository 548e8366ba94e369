/*
 * Triggers that start or refresh the product fetch and report its result.
 */
namespace ZENLELIX.Assistant.UI.States.Products;

public enum ProductsTrigger
{
    StartFetchingData,
    Refresh,
    SuccessfulFetch,
    FailedFetch,
    NoDataFetch,
}
