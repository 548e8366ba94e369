/*
 * Inserts a product into a collection that is kept ordered newest release first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZENLELIX.Assistant.UI.Models;

namespace ZENLELIX.Assistant.UI.Extensions
{
    public static class ProductsObservableCollectionExtensions
    {
        public static void InsertByReleaseDate(this ObservableCollection<ProductModel> productModels,
            ProductModel productModel)
        {
            // Finds the first model that is older than the new one; a missing date counts as
            // DateTime.MinValue, so undated items sort last. With release days 30 and 10 present,
            // a day-20 item lands at index 1; an item with an equal date is not older, so the new
            // one goes after it.
            var alreadyAddedModel = productModels.FirstOrDefault(model =>
                DateTime.Compare(model.ReleaseDate ?? DateTime.MinValue,
                    productModel.ReleaseDate ?? DateTime.MinValue) < 0);

            // With no older model found the item goes to the end.
            var index = alreadyAddedModel is null ? productModels.Count : productModels.IndexOf(alreadyAddedModel);

            productModels.Insert(index, productModel);
        }
    }
}
