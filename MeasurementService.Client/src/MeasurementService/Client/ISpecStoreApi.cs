/*
 * Declares a RestEase client for browsing spec store categories and their items. Item details come
 * back as the same LibraryItemDetailsDto used for library items.
 */
using MeasurementService.Dto;
using RestEase;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MeasurementService.Client
{
    public interface ISpecStoreApi
    {
        [Get("/api/specStore/categories")]
        Task<IEnumerable<CategoryDto>> GetCategories();

        /// <summary>
        /// The filter object is serialized into one query parameter named filter.
        /// </summary>
        [Get("/api/specStore/{categoryId}/items")]
        Task<IEnumerable<SpecStoreItemInfoDto>> GetCategoryItems([Path]string categoryId, [Query] string language, [Query("filter", QuerySerializationMethod.Serialized)] FilterParameters filter );

        [Get("/api/specStore/{categoryId}/items/{specStoreItemId}")]
        Task<LibraryItemDetailsDto> GetCategoryItem([Path]string categoryId, [Path]string specStoreItemId, [Query] string language);
    }
}
