using System.Collections.Generic;
using MeasurementService.Db.Data;
using MeasurementService.Dto;
using MeasurementService.Db.Models;
using DorriNo.Common.Db;
using LibraryState = MeasurementService.Db.Data.LibraryState;

namespace MeasurementService.Services
{
    /// <summary>
    /// Libraries are versioned, so most members need an id and an int version. Reads also take an
    /// AccessMode. Members returning LibraryWithExtendedInfo also take a language and a user name.
    /// </summary>
    public interface ILibraryService
    {
        LibraryItem GetLibraryItem(string libraryItemId, string libraryId, int libraryVersion, AccessMode accessMode);

        LibraryItem GetLibraryItemWithData(string libraryItemId, string libraryId, int libraryVersion, AccessMode accessMode);

        bool LibraryItemExists(string libraryItemId, string libraryId, int libraryVersion, AccessMode accessMode);

        /// <summary>
        /// The language overload returns LibraryItemWithLanguage rather than LibraryItem, and it
        /// takes no AccessMode.
        /// </summary>
        LibraryItemWithLanguage GetLibraryItem(string libraryItemId, string libraryId, int libraryVersion, string language);

        void AddMirroredLibraryItem(LibraryItem libraryItem, string userName);

        Library GetLibrary(string libraryId, int libraryVersion, AccessMode accessMode);

        /// <summary>
        /// Gets the library.
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="libraryVersion"></param>
        /// <returns></returns>
        LibraryWithExtendedInfo GetLibrary(string libraryId, int libraryVersion, string language, string userName, AccessMode accessMode);

        /// <summary>
        /// A nullable version lets callers omit it. Unlike the overload above, this one has no
        /// AccessMode.
        /// </summary>
        LibraryWithExtendedInfo GetLibrary(string libraryId, int? libraryVersion, string language, string userName);

        IList<string> GetLibraryLanguages(string libraryId, int libraryVersion, string userName, AccessMode accessMode);

        /// <summary>
        /// AddLibrary and CreateLibrary both take a Library and return a string, the same type used
        /// for library ids throughout.
        /// </summary>
        string AddLibrary(Library library, string userName);

        string CreateLibrary(Library library, string userName);

        void UpdateLibrary(Library library, string userName);

        /// <summary>
        /// Returns an int, the same type as libraryVersion in the other members.
        /// </summary>
        int AddNewVersionOfLibrary(string libraryId, string userName);

        /// <summary>
        /// The state and checkedOutTo are set together for a single version.
        /// </summary>
        void UpdateLibraryState(string libraryId, int libraryVersion, LibraryState state, string checkedOutTo, string userName);

        /// <summary>
        /// Takes only the id, with no version.
        /// </summary>
        void RemoveLibrary(string libraryId, string userName);

        /// <summary>
        /// Gets all the library items for the given library, using the 
        /// specified language. 
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="language"></param>
        IEnumerable<LibraryItemWithLanguage> GetLibraryItems(string libraryId, int libraryVersion, string language);

        /// <summary>
        /// Gets all the library items for the given library
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="libraryVersion"></param>
        IEnumerable<LibraryItem> GetLibraryItems(string libraryId, int libraryVersion, PaginationParameters pagination = null);

        /// <summary>
        /// Searches by text and language across libraries, returning DTOs rather than entities.
        /// </summary>
        IEnumerable<LibrarySearchItemDto> GetLibraryItemsMatching(string search, string language);

        /// <summary>
        /// Copy the library item from the indicated library and item ID. If library item ID is not set
        /// all the library items from that library will be copied.
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="libraryVersion"></param>
        /// <param name="libraryItemId"></param>
        /// <param name="copyLibraryId"></param>
        /// <param name="copyLibraryVersion"></param>
        /// <param name="copyLibraryItemId"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        bool CopyFrom(string libraryId, int? libraryVersion, string libraryItemId, 
            string copyLibraryId, int? copyLibraryVersion, string copyLibraryItemId, string userName);

        /// <summary>
        /// Count the number of items in a library (all items).
        /// </summary>
        /// <param name="libraryId"></param>
        /// <returns></returns>
        int CountLibraryItems(string libraryId, int version);

        /// <summary>
        /// Get all the libraries.
        /// </summary>
        /// <returns></returns>
        IEnumerable<LibraryWithExtendedInfo> GetLibraries(string language);

        /// <summary>
        /// Add library items to a library.
        /// </summary>
        void AddLibraryItems(IEnumerable<LibraryItem> libraryItems);

        /// <summary>
        /// Adds library items to a library from the specified measurements.
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="measurementId"></param>
        /// <returns></returns>
        IList<string> AddLibraryItemsFromMeasurements(string libraryId, IList<string> measurementId, string userName);

        /// <summary>
        /// Adds library item from a library. It will not add new items to the library if they are licensed,
        /// instead returning a list of licensed items.
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="libraryItemIdsToAdd"></param>
        /// <param name="fromLibraryId"></param>
        /// <param name="fromLibraryVersion"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        IList<string> AddLibraryItemsFromLibrary(string libraryId, IList<string> libraryItemIdsToAdd, string fromLibraryId, int fromLibraryVersion, out IList<string> licensedItemIds, string userName);

        /// <summary>
        /// Adds library item from a spectral database. Items already added will be ignored.
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="categoryId"></param>
        /// <param name="specStoreItemIdsToAdd"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        IList<string> AddLibraryItemsFromSpecStore(string libraryId, string categoryId, IList<string> specStoreItemIdsToAdd, string userName);

        /// <summary>
        /// Removes library items from a library.
        /// </summary>
        /// <param name="libraryId"></param>
        /// <param name="libraryItemIds"></param>
        void RemoveLibraryItems(string libraryId, string[] libraryItemIds, string userName);

        /// <summary>
        /// The single-item form of RemoveLibraryItems.
        /// </summary>
        void RemoveLibraryItem(string libraryId, string libraryItemId, string userName);

        /// <summary>
        /// adjustTimeZone defaults to true. Passing false skips that adjustment.
        /// </summary>
        void UpdateLibraryItem(LibraryItem libraryItem, string userName, bool adjustTimeZone = true);

        /// <summary>
        /// Unlike the other update methods, this takes no user name.
        /// </summary>
        void UpdateSpectra(IEnumerable<LibraryItem> updateLibraryItems);

        /// <summary>
        /// Gets the version of the given library.
        /// </summary>
        /// <param name="libraryId"></param>
        /// <returns></returns>
        int GetLatestVersionNoOfLibrary(string libraryId, string userName, AccessMode accessMode);

        /// <summary>
        /// Gets library versions.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        LibraryVersions GetLibraryVersions(string id, string userName);

        /// <summary>
        /// AddLibraryItemsFromLibrary returns such ids through its out list instead of adding them.
        /// </summary>
        IEnumerable<string> GetLicensedItemIds(string libraryId, int libraryVersion);

        /// <summary>
        /// Returns a Spectrum entity for one item of one library version.
        /// </summary>
        Spectrum GetProcessedSpectrum(string libraryItemId, string libraryId, int libraryVersion);
    }
}
