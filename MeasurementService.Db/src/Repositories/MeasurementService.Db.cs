using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using System.Data.Entity;

namespace MeasurementService.Db.Repositories
{
    /// <summary>
    /// Categories are returned with an item count each.
    /// </summary>
    public interface ICategoryRepository
    {
        IEnumerable<MeasurementService.Db.Models.CategoryWithCount> GetCategories();
    }
}

namespace MeasurementService.Db.Repositories
{
    using MeasurementService.Db.Data;

    using DorriNo.Common.Db;
    /// <summary>
    /// Image captures are addressed by a string id.
    /// </summary>
    public interface IImageCaptureRepository : IRepository<MeasurementDbContext, ImageCapture>
    {
        /// <summary>
        /// Checks if any ImageCapture exists.
        /// </summary>
        /// <param name="id">Id of the ImageCapture.</param>
        /// <returns>True if an ImageCapture with id exists, false if not.</returns>
        bool Exists(string id);

        /// <summary>
        /// Gets an active ImageCapture.
        /// </summary>
        /// <param name="id">Id of the ImageCapture.</param>
        /// <returns>Active ImageCapture with the matching id or null if no such ImageCapture exists.</returns>
        ImageCapture GetActive(string id);

        /// <summary>
        /// Returns a deferred query. It runs only when enumerated, so the context must still be
        /// open at that point.
        /// </summary>
        System.Linq.IQueryable<ImageCapture> GetActive();
    }
}

namespace MeasurementService.Db.Repositories
{
    using MeasurementService.Db.Models;
    using MeasurementService.Db.Data;
    using MeasurementService.Dto;

    using DorriNo.Common.Db;
    /// <summary>
    /// A library item is identified by item id, library id and library version, matching the
    /// join-table keys in MeasurementDbContext.
    /// </summary>
    public interface ILibraryItemRepository : IRepository<MeasurementDbContext, LibraryItem>
    {
        void Add(LibraryItem libraryItem);

        void Update(LibraryItem libraryItem);

        IEnumerable<LibraryItem> GetLibraryItems(string libraryId, int libraryVersion);

        IEnumerable<LibraryItemWithLanguage> GetLibraryItems(string libraryId, int libraryVersion, string language);

        IEnumerable<LibrarySearchItemDto> GetLibraryItemsMatching(string search, string languag);

        int CountLibraryItems(string libraryId, int libraryVersion);

        LibraryItem GetLibraryItemCreatedInVersion(string libraryId, int libraryVersion, string libraryItemId);

        LibraryItem GetLibraryItem(string libraryId, int libraryVersion, string libraryItemId,
            bool includeDeleted = false);

        LibraryItem GetLibraryItemWithData(string libraryId, int libraryVersion, string libraryItemId);

        /// <summary>
        /// Deferred query: it executes on enumeration, so the context must still be open.
        /// </summary>
        System.Linq.IQueryable<LibraryItem> GetLibraryItemsWithData(string libraryId, int libraryVersion);

        /// <summary>
        /// The language overloads return LibraryItemWithLanguage rather than the entity.
        /// </summary>
        LibraryItemWithLanguage GetLibraryItem(string libraryId, int libraryVersion, string libraryItemId,
            string language);

        IEnumerable<LibraryItemWithLanguage> GetCategoryItems(string categoryId, string language);

        IEnumerable<string> LibraryItemsExist(IEnumerable<string> libraryItemIds);

        /// <summary>
        /// Deferred query; it runs only when enumerated.
        /// </summary>
        System.Linq.IQueryable<LibraryItem> GetCategoryItemsWithData(string categoryId,
            IEnumerable<string> libraryItemIds);

        LibraryItem GetCategoryItem(string categoryId, string libraryItemId);

        LibraryItemWithLanguage GetCategoryItem(string categoryId, string libraryItemId, string language);

        IEnumerable<string> GetLicensedItemIds(string libraryId, int libraryVersion);

        /// <summary>
        /// Deferred query; it runs only when enumerated.
        /// </summary>
        System.Linq.IQueryable<LibraryItem> GetDraftLibraryItems(string libraryItemId);
    }
}

namespace MeasurementService.Db.Repositories
{
    using MeasurementService.Db.Data;
    using MeasurementService.Db.Models;
    using DorriNo.Common.Db;

    /// <summary>
    /// A library is identified by id plus version. Overloads without a version pick one by other
    /// criteria.
    /// </summary>
    public interface ILibraryRepository : IRepository<MeasurementDbContext, Library>
    {
        Library GetPublished(string id);

        bool Exists(string id);

        Library Get(string libraryId, int libraryVersion);

        Library Get(string libraryId);

        Library Get(string libraryId, LibraryState state);

        LibraryWithExtendedInfo GetWithExtendedInfo(string libraryId, int libraryVersion, string language, string userName);

        IList<string> GetLanguages(string libraryId, int libraryVersion, string userName);

        void Update(Library existingLibrary, Library library, string userName);

        /// <summary>
        /// Deferred query; it executes only when enumerated.
        /// </summary>
        System.Linq.IQueryable<LibraryWithExtendedInfo> GetLibraries(string language);

        int GetLatestVersionNo(string libraryId, string userName);

        int GetLatestVersionNo(string libraryId);

        LibraryVersions GetVersions(string libraryId, string userName);

        int GetNextVersionNo(string libraryId);
    }
}

namespace MeasurementService.Db.Repositories
{
    using MeasurementService.Db.Data;
    using DorriNo.Common.Db;
    using System.Collections.Generic;

    /// <summary>
    /// Measurements are keyed by (Id, Version); "active" refers to MeasurementState.
    /// </summary>
    public interface IMeasurementRepository : IRepository<MeasurementDbContext, Measurement>
    {
        /// <summary>
        /// Gets the version number of the active measurement.
        /// </summary>
        /// <param name="id">Id of the measurement.</param>
        /// <returns>Version number of the active measurement or null if no such measurement exists.</returns>
        int? GetActiveVersion(string id);

        /// <summary>
        /// Gets all measurement objects where the specified <paramref name="measurementDataId"/>
        /// is in the list of referenced IDs normalized in the "RefIDs" table.
        /// </summary>
        /// <param name="measurementDataId">Measurement data id (to be found in "RefIDs" table).</param>
        /// <returns>The found measurements.</returns>
        IEnumerable<Measurement> GetMeasurementForMeasurementDataId(int measurementDataId);

        /// <summary>
        /// Gets an active measurement.
        /// </summary>
        /// <param name="id">Id of the measurement.</param>
        /// <returns>Active measurement with the matching id or null if no such measurement exists.</returns>
        Measurement GetActive(string id);

        /// <summary>
        /// Checks if any measurement exists.
        /// </summary>
        /// <param name="id">Id of the measurement.</param>
        /// <returns>True if a measurement with id exists, false if not.</returns>
        bool Exists(string id);

        /// <summary>
        /// Gets the measurement with the given id and version.
        /// </summary>
        /// <param name="id"> Id of the measurement.</param>
        /// <param name="version">Version of the measurement.</param>
        /// <returns>Measurement with the given id and version.</returns>
        Measurement GetMeasurementByVersion(string id, int version);

        /// <summary>
        /// Gets the latest version measurement.
        /// Also fetches the items IdOnMatch from the LibraryItem object from the Library.
        /// </summary>
        /// <param name="id">Id of the measurement.</param>
        /// <returns>Measurement with the given id and the latest version.</returns>
        Measurement GetActiveWithResultLibraryitem(string id);

        /// <summary>
        /// Gets the latest version result for the measurement.
        /// </summary>
        /// <param name="measurementId">The measurement ID.</param>
        /// <returns>Result with the measurementId and the latest version.</returns>
        MeasurementResult GetResult(string measurementId);
    }
}
