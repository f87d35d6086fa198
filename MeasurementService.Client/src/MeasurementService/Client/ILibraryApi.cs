/*
 * Declares a RestEase client for libraries, each addressed by an id plus an integer version in the
 * path and holding items with spectra. RestEase builds the implementation: [Path] values fill URL
 * placeholders, [Body] values become the serialized request body, and [Query] or unattributed
 * parameters become query-string entries. Items can be listed, counted, fetched, copied, added and
 * removed, and spectra or substance files come back as raw responses.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MeasurementService.Dto;
using RestEase;

namespace MeasurementService.Client
{
    public interface ILibraryApi
    {
        /// <summary>
        /// language has no attribute, so RestEase sends it as a query parameter.
        /// </summary>
        [Get("/api/libraries")]
        Task<LibraryWithExtendedInfoListDto> GetLibraries(string language);

        /// <summary>
        /// libraryVersion is nullable with a null default, so callers may leave the version out.
        /// </summary>
        [Get("/api/libraries/{libraryId}/{libraryVersion}")]
        Task<LibraryWithExtendedInfoDto> GetLibrary([Path] string libraryId, [Path] int? libraryVersion = null, [Query] string language = null);

        [Put("/api/libraries/{libraryId}/{libraryVersion}")]
        Task UpdateLibrary([Path] string libraryId, [Path] int libraryVersion, [Body] LibraryBaseDto dto);

        [Post("/api/libraries/{libraryId}/{libraryVersion}")]
        Task AddLibrary([Path] string libraryId, [Path] int libraryVersion, [Body] LibraryBaseDto dto);

        [Post("/api/libraries")]
        Task<AddLibraryResultDto> CreateLibrary([Body] LibraryBaseDto dto);

        /// <summary>
        /// The new version number is read from the response body as an int.
        /// </summary>
        [Post("/api/libraries/{libraryId}/version")]
        Task<int> AddNewVersionOfLibrary([Path] string libraryId);

        /// <summary>
        /// Both the target state and checkedOutTo travel as query parameters, and the request has
        /// no body.
        /// </summary>
        [Post("/api/libraries/{libraryId}/{libraryVersion}/state")]
        Task UpdateLibraryState([Path] string libraryId, [Path] int libraryVersion, [Query] LibraryState state, [Query] string checkedOutTo);

        [Delete("/api/libraries/{libraryId}")]
        Task RemoveLibrary([Path] string libraryId, [Query] string language = null);

        /// <summary>
        /// FilterParameters is a plain [Query] here, not the Serialized form used by
        /// GetFactoryLibraryItems.
        /// </summary>
        [Get("/api/libraries/{libraryId}/{libraryVersion}/items")]
        Task<IEnumerable<LibraryItemInfoDto>> GetLibraryItems([Path] string libraryId, [Path] int libraryVersion, [Query] string language, [Query] FilterParameters parameters);

        [Get("/api/libraries/search")]
        Task<IEnumerable<LibrarySearchItemDto>> GetLibraryItemsMatching([Query] string search, [Query] string language);

        /// <summary>
        /// Both the target item and the source item are addressed entirely by path segments, and
        /// the bool result is read from the response body.
        /// </summary>
        [Get("/api/libraries/{libraryId}/{libraryVersion}/items/{libraryItemId}/copyfrom/{copyLibraryId}/{copyLibraryVersion}/items/{copyLibraryItemId}")]
        Task<bool> CopyFrom([Path]string libraryId, [Path]int? libraryVersion, [Path]string libraryItemId, [Path]string copyLibraryId, [Path]int? copyLibraryVersion, [Path]string copyLibraryItemId);

        [Get("/api/libraries/{libraryId}/{libraryVersion}/items/count")]
        Task<int> CountLibraryItems([Path] string libraryId, [Path] int libraryVersion);

        /// <summary>
        /// This overload has no version segment, while the next one names a specific library
        /// version.
        /// </summary>
        [Get("/api/libraries/{libraryId}/items/{libraryItemId}")]
        Task<LibraryItemDetailsDto> GetLibraryItem([Path]string libraryId, [Path]string libraryItemId, [Query] string language);

        [Get("/api/libraries/{libraryId}/{libraryVersion}/items/{libraryItemId}")]
        Task<LibraryItemDetailsDto> GetLibraryItem([Path]string libraryId, [Path]int libraryVersion, [Path]string libraryItemId, [Query] string language);

        [Get("/api/libraries/{libraryId}/{libraryVersion}/items/{libraryItemId}/spectra/{spectrumFormat}")]
        Task<LibraryItemDto> GetLibraryItemSpectra([Path]string libraryId, [Path]int libraryVersion, [Path]string libraryItemId, [Path] SpectrumFormat spectrumFormat);

        [Post("/api/libraries/{libraryId}/items")]
        Task<AddLibraryItemsResultDto> AddLibraryItems([Path] string libraryId, [Body] AddLibraryItemsDto addLibraryItemsDto);

        [Post("/api/libraries/factoryItems")]
        Task AddFactoryLibraryItems([Body] AddFactoryLibraryItemsDto addLibraryItemsDto);

        [Post("/api/libraries/spectra")]
        Task UpdateSpectra([Body] UpdateSpectrasDto updateSpectrasDto);

        /// <summary>
        /// With QuerySerializationMethod.Serialized, the whole PaginationParameters object is
        /// serialized into one query parameter named filter.
        /// </summary>
        [Get("/api/libraries/{libraryId}/{libraryVersion}/factoryItems")]
        Task<IList<FactoryLibraryItemDto>> GetFactoryLibraryItems([Path] string libraryId, [Path] int libraryVersion, [Query("filter", QuerySerializationMethod.Serialized)] PaginationParameters filter = null);

        [Put("/api/libraries/{libraryId}/items/{libraryItemId}")]
        Task UpdateLibraryItem([Path] string libraryId, [Path] string libraryItemId, [Body]LibraryItemDto dto);

        /// <summary>
        /// The ids to remove go in the body of a DELETE request, not in the URL.
        /// </summary>
        [Delete("/api/libraries/{libraryId}/items/")]
        Task RemoveLibraryItems([Path]string libraryId, [Body]RemoveLibraryItemsDto dto);

        [Get("/api/libraries/{libraryId}/{libraryVersion}/licensedItems")]
        Task<LicensedItemIdListDto> GetLicensedItemIds([Path] string libraryId, [Path] int libraryVersion);

        [Get("/api/libraries/{libraryId}/{libraryVersion}/items/{libraryItemId}/processedSpectrum/{spectrumFormat}")]
        Task<SpectrumDto> GetProcessedSpectrum([Path] string libraryId, [Path] int libraryVersion, [Path] string libraryItemId, [Path] SpectrumFormat spectrumFormat);

        /// <summary>
        /// Raw response, so the caller reads and disposes the file content itself.
        /// </summary>
        [Get("/api/libraries/{libraryId}/{libraryVersion}/spectra")]
        Task<HttpResponseMessage> GetSpectraFile([Path] string libraryId, [Path] int libraryVersion);

        /// <summary>
        /// indicatorLanguage has no attribute and goes out as a query parameter.
        /// </summary>
        [Get("/api/libraries/{libraryId}/{libraryVersion}/substance")]
        Task<HttpResponseMessage> GetSubstanceInformationFile([Path] string libraryId, [Path] int libraryVersion, string indicatorLanguage);

        /// <summary>
        /// RestEase sends each id as a repeated libraryIds query entry.
        /// </summary>
        [Get("/api/libraries/export")]
        Task<HttpResponseMessage> Export([Query] IEnumerable<string> libraryIds);
    }
}
