using System.Collections.Generic;
using MeasurementService.Db.Data;
using MeasurementService.Db.Models;

namespace MeasurementService.Services
{
    /// <summary>
    /// Categories come with counts. Items are read per category in a given language, and one item
    /// is addressed by category id plus item id. CopyItemsToTenant takes a category and a list of
    /// item ids, and it takes no user name.
    /// </summary>
    public interface ISpecStoreService
    {
        /// <summary>
        /// Gets all categories from the database.
        /// </summary>
        /// <returns></returns>
        IList<CategoryWithCount> GetCategories();

        /// <summary>
        /// Get items from a category.
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        IList<LibraryItemWithLanguage> GetItems(string categoryId, string language);

        /// <summary>
        /// Adds library items to a tenant, from the specified category and items.
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="specStoreItemIdsToAdd"></param>
        void CopyItemsToTenant(string categoryId, IList<string> specStoreItemIdsToAdd);

        /// <summary>
        /// Get the specific catgory item from Spectral DB
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="libraryItemId"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        LibraryItemWithLanguage GetCategoryItem(string categoryId, string libraryItemId, string language);
    }
}
