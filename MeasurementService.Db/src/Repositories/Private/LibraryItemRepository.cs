/*
 * Reads and writes versioned library items through Entity Framework, where one item id can have a
 * row for each library version it was changed in. Most read methods resolve a requested version
 * the same way: keep rows at or below that version whose library version is not discarded, then
 * keep the highest-versioned row per item id. Where a Deleted check applies, it runs on that
 * chosen row, so a deletion hides the item rather than exposing an older row. Language-aware reads
 * pick the requested language's data, then the library's default language, and load nested data
 * either by Include or by explicit loads afterwards.
 */
using MeasurementService.Dto;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MeasurementService.Db.Data;
using DorriNo.Common.Db;
using MeasurementService.Db.Models;
using DorriNo.Common.Autofac;
using LibraryState = MeasurementService.Db.Data.LibraryState;
using LibraryItemState = MeasurementService.Db.Data.LibraryItemState;

namespace MeasurementService.Db.Repositories.Private
{
    [InstancePerDependency]
    internal class LibraryItemRepository : SelectTenantRepositoryBase<MeasurementDbContext, LibraryItem>, ILibraryItemRepository
    {
        public LibraryItemRepository(IEnumerable<IDatabaseFactory<MeasurementDbContext>> databaseFactories, AccessMode accessMode, DatabaseType type = DatabaseType.SqlServer) : base(databaseFactories, accessMode, type)
        {
        }

        /// <summary>
        /// Categories are swapped for context-bound instances before the base add, so the item
        /// links to existing category rows instead of bringing copies the context would try to
        /// insert as new rows; a null collection is passed through unchanged.
        /// </summary>
        public void Add(LibraryItem libraryItem)
        {
            if (libraryItem.Categories != null)
            {
                libraryItem.Categories = libraryItem.Categories.Select(c => GetOrCreateCategory(c)).ToList();
            }
            base.Add(libraryItem);
        }

        /// <summary>
        /// Uses the same category replacement as Add, so categories on an updated item are matched
        /// by id to existing or pending rows before the base update.
        /// </summary>
        public void Update(LibraryItem libraryItem)
        {
            if (libraryItem.Categories != null)
            {
                libraryItem.Categories = libraryItem.Categories.Select(c => GetOrCreateCategory(c)).ToList();
            }
            base.Update(libraryItem);
        }

        /// <summary>
        /// Looks up the category by id in the database first, then with Find, which also sees
        /// entities the context tracks but has not saved. Example: two items added in one unit of
        /// work both name new category X; the first call adds X, and for the second the database
        /// query misses but Find returns that pending X, so only one X is added. If neither lookup
        /// hits, the passed instance itself is added and returned.
        /// </summary>
        Category GetOrCreateCategory(Category c)
        {
            var categories = DataContext.Set<Category>();
            var attachedCategory = categories.FirstOrDefault(ec => ec.Id == c.Id);
            if (attachedCategory != null)
            {
                return attachedCategory;
            }

            var category = categories.Find(c.Id);
            if (category != null)
            {
                return category;
            }
            return categories.Add(c);
        }

        /// <summary>
        /// Returns the Ids (subset of the input collection) in the libraries table for DB objects that exist.
        /// </summary>
        public IEnumerable<string> LibraryItemsExist(IEnumerable<string> libraryItemIds)
        {
            // Contains on the in-memory id list becomes a SQL IN filter; the query is deferred and
            // runs when the caller enumerates it.
            return Query(li => libraryItemIds.Contains(li.Id)).Select(li => li.Id);
        } 

        /// <summary>
        /// Returns the newest row per item id at or below the requested version. Example: item A
        /// has rows in versions 1, 3 and 5; asking for version 4 yields the version 3 row. Rows
        /// flagged Deleted are not removed here.
        /// </summary>
        public IEnumerable<LibraryItem> GetLibraryItems(string libraryId, int libraryVersion)
        {
            return Query(li => li.LibraryId == libraryId &&
                                     li.LibraryVersion <= libraryVersion &&
                                     !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .GroupBy(k => k.Id, e => e)
                .Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault());
        }

        /// <summary>
        /// As the version resolution above, but the Deleted check comes after choosing the newest
        /// row; moving it before grouping would let an older undeleted row stand in for a deleted
        /// item.
        /// </summary>
        public IEnumerable<LibraryItemWithLanguage> GetLibraryItems(string libraryId, int libraryVersion, string language)
        {
            return Query(li => li.LibraryId == libraryId &&
                                     li.LibraryVersion <= libraryVersion &&
                                     !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .GroupBy(k => k.Id, e => e)
                .Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault())
                .Where(li => !li.State.HasFlag(LibraryItemState.Deleted))
                .Select(li => new LibraryItemWithLanguage
                {
                    LibraryItem = li,
                    MeasurementData = li.MeasurementData,
                    SubstanceData = li.SubstanceData,
                    SubstanceLanguageSpecificData = li.SubstanceLanguageSpecificData
                                                                    .OrderByDescending(lsd => lsd.Language == language)
                                                                    .ThenByDescending(lsd => lsd.Language == li.Library.Data.DefaultLanguage)
                                                                    .FirstOrDefault()
                });
        }

        /// <summary>
        /// Searches every library, not one: the newest row per item id across all non-discarded
        /// library versions, matched by a substring of any language's name or by a prefix of the
        /// serialized CAS list.
        /// </summary>
        public IEnumerable<LibrarySearchItemDto> GetLibraryItemsMatching(string search, string language)
        {
            return Query(li => !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .GroupBy(k => k.Id, e => e)
                .Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault())
                .Where(li => !li.State.HasFlag(LibraryItemState.Deleted) &&
                        (li.SubstanceLanguageSpecificData.Any(slsd => slsd.Name.Contains(search)) ||
                         li.SubstanceData.CasList.SerializedValue.StartsWith(search)))
                .Select(li => new LibrarySearchItemDto
                { 
                    Id = li.Id, 
                    Library = li.Library.LanguageSpecificData.OrderByDescending(lsd => lsd.Language == language).ThenByDescending(lsd => lsd.Language == li.Library.Data.DefaultLanguage).FirstOrDefault().Title ?? "Factory",
                    Name = li.SubstanceLanguageSpecificData.OrderByDescending(slsd => slsd.Language == language).ThenByDescending(slsd => slsd.Language == li.Library.Data.DefaultLanguage).FirstOrDefault().Name,
                    Cas = li.SubstanceData.CasList.SerializedValue,
                    Class = li.SubstanceData.DataTypes.SerializedValue,
                    Tag = li.Tag,
                    LibraryId = li.Library.Id,
                    LibraryVersion = li.Library.Version
                }).ToList();
        }

        public int CountLibraryItems(string libraryId, int libraryVersion)
        {
            // Same newest-row-per-id resolution as GetLibraryItems, written as SelectMany with
            // Take(1), then only rows not flagged Deleted are counted.
            return Query(li => li.LibraryId == libraryId && 
                     li.LibraryVersion <= libraryVersion &&
                     !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .GroupBy(k => k.Id, e => e)
                .SelectMany(g => g.OrderByDescending(li => li.LibraryVersion).Take(1)).Count(li => !li.State.HasFlag(LibraryItemState.Deleted));
        }

        /// <summary>
        /// Find takes the key values positionally in the order the model defines the composite key;
        /// it returns only the row created in exactly that version, with no fallback to earlier
        /// versions, and can be served from the context's tracked entities.
        /// </summary>
        public LibraryItem GetLibraryItemCreatedInVersion(string libraryId, int libraryVersion, string libraryItemId)
        {
            return DbSet.Find(libraryItemId, libraryId, libraryVersion);
        }

        public LibraryItem GetLibraryItem(string libraryId, int libraryVersion, string libraryItemId, bool includeDeleted = false)
        {
            // Take(1) fixes the newest row first, so the Deleted predicate in FirstOrDefault only
            // tests that row: if the newest row is deleted and includeDeleted is false the result
            // is null, not an older version.
            var result = Query(li => li.Id == libraryItemId && li.LibraryId == libraryId &&
                                    li.LibraryVersion <= libraryVersion &&
                                    !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .OrderByDescending(li => li.LibraryVersion)
                .Take(1)
                .FirstOrDefault(li => includeDeleted || !li.State.HasFlag(LibraryItemState.Deleted));
            return result;
        }

        /// <summary>
        /// Same single-row resolution as GetLibraryItem without includeDeleted, with measurement
        /// spectra, substance data and language-specific custom and GHS data loaded eagerly in one
        /// query.
        /// </summary>
        public LibraryItem GetLibraryItemWithData(string libraryId, int libraryVersion, string libraryItemId)
        {
            return Query(li => li.Id == libraryItemId && li.LibraryId == libraryId &&
                                    li.LibraryVersion <= libraryVersion &&
                                    !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .Include(li => li.MeasurementData)
                .Include(li => li.MeasurementData.Background)
                .Include(li => li.MeasurementData.Foreground)
                .Include(li => li.MeasurementData.ProcessedSpectrum)
                .Include(li => li.SubstanceData)
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.CustomData))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData.GhsClassification))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData.GhsPrecautionary))
                .OrderByDescending(li => li.LibraryVersion)
                .Take(1)
                .FirstOrDefault(li => !li.State.HasFlag(LibraryItemState.Deleted)); 
        }

        /// <summary>
        /// Returns a deferred query of the newest non-deleted row per item id with its data
        /// included; callers can compose further filters before it runs.
        /// </summary>
        public IQueryable<LibraryItem> GetLibraryItemsWithData(string libraryId, int libraryVersion)
        {
            return Query(li => li.LibraryId == libraryId &&
                                    li.LibraryVersion <= libraryVersion &&
                                    !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .GroupBy(k => k.Id, e => e)
                .Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault())
                .Include(li => li.Categories)
                .Include(li => li.MeasurementData)
                .Include(li => li.MeasurementData.Background)
                .Include(li => li.MeasurementData.Foreground)
                .Include(li => li.MeasurementData.ProcessedSpectrum)
                .Include(li => li.SubstanceData)
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.CustomData))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData.GhsClassification))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData.GhsPrecautionary))
                .Where(li => !li.State.HasFlag(LibraryItemState.Deleted));
        }

        /// <summary>
        /// Projects into LibraryItemWithLanguage, then loads the language row's custom and GHS data
        /// and the processed spectrum with explicit loads after the query, since the projection
        /// itself does not fill them in.
        /// </summary>
        public LibraryItemWithLanguage GetLibraryItem(string libraryId, int libraryVersion, string libraryItemId, string language)
        {
            var result = Query(li => li.Id == libraryItemId && li.LibraryId == libraryId &&
                                    li.LibraryVersion <= libraryVersion &&
                                    !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .OrderByDescending(li => li.LibraryVersion)
                .Take(1)
                .Where(li => !li.State.HasFlag(LibraryItemState.Deleted))
                .Select(li => new LibraryItemWithLanguage
                {
                    LibraryItem = li,
                    MeasurementData = li.MeasurementData,
                    SubstanceData = li.SubstanceData,
                    SubstanceLanguageSpecificData = li.SubstanceLanguageSpecificData
                                                                    .OrderByDescending(lsd => lsd.Language == language)
                                                                    .ThenByDescending(lsd => lsd.Language == li.Library.Data.DefaultLanguage)
                                                                    .FirstOrDefault()

                }).FirstOrDefault();

            // The explicit loads need tracked entities from this context; they run only when a row
            // matched, and the GHS collections only when GhsData exists.
            if (result != null)
            {
                DataContext.Entry(result.SubstanceLanguageSpecificData).Reference(d => d.CustomData).Load();
                DataContext.Entry(result.SubstanceLanguageSpecificData).Reference(d => d.GhsData).Load();
                DataContext.Entry(result.MeasurementData).Reference(md => md.ProcessedSpectrum).Load();
                if (result.SubstanceLanguageSpecificData.GhsData != null)
                {
                    DataContext.Entry(result.SubstanceLanguageSpecificData.GhsData).Collection(d => d.GhsClassification).Load();
                    DataContext.Entry(result.SubstanceLanguageSpecificData.GhsData).Collection(d => d.GhsPrecautionary).Load();
                }
            }

            return result;
        }

        /// <summary>
        /// Selects items linked to the category from any library, taking the newest row per item id
        /// among non-discarded library versions and dropping those whose newest row is Deleted.
        /// </summary>
        public IEnumerable<LibraryItemWithLanguage> GetCategoryItems(string categoryId, string language)
        {
            return Query(li => li.Categories.Any(c => c.Id == categoryId) &&
                                     !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .GroupBy(k => k.Id, e => e)
                .Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault())
                .Where(li => !li.State.HasFlag(LibraryItemState.Deleted))
                .Select(li => new LibraryItemWithLanguage
                {
                    LibraryItem = li,
                    MeasurementData = li.MeasurementData,
                    SubstanceData = li.SubstanceData,
                    SubstanceLanguageSpecificData = li.SubstanceLanguageSpecificData
                                                                    .OrderByDescending(lsd => lsd.Language == language)
                                                                    .ThenByDescending(lsd => lsd.Language == li.Library.Data.DefaultLanguage)
                                                                    .FirstOrDefault()
                });
        }

        /// <summary>
        /// Limits to the given item ids in the category and picks the newest row per id;
        /// AsNoTracking means the returned entities are not tracked, so edits to them are not saved
        /// through this context.
        /// </summary>
        public IQueryable<LibraryItem> GetCategoryItemsWithData(string categoryId, IEnumerable<string> libraryItemIds)
        {
            return Query(li => libraryItemIds.Contains(li.Id) && li.Categories.Any(c => c.Id == categoryId))
                .GroupBy(k => k.Id, e => e)
                .Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault())
                .Include(li => li.Library)
                .Include(li => li.Categories)
                .Include(li => li.MeasurementData)
                .Include(li => li.MeasurementData.Background)
                .Include(li => li.MeasurementData.Foreground)
                .Include(li => li.MeasurementData.ProcessedSpectrum)
                .Include(li => li.SubstanceData)
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.CustomData))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData.GhsClassification))
                .Include(li => li.SubstanceLanguageSpecificData.Select(lsd => lsd.GhsData.GhsPrecautionary))
                .AsNoTracking()
                .Where(li => !li.State.HasFlag(LibraryItemState.Deleted));
        }

        /// <summary>
        /// No version ordering or state filter is applied here; the first row matching the id and
        /// category is returned, or null.
        /// </summary>
        public LibraryItem GetCategoryItem(string categoryId, string libraryItemId)
        {
            return Query(li => li.Id == libraryItemId && li.Categories.Any(c => c.Id == categoryId)).FirstOrDefault();
        }

        /// <summary>
        /// Same matching as the overload above, with the language choice and explicit loads used by
        /// the versioned GetLibraryItem overload.
        /// </summary>
        public LibraryItemWithLanguage GetCategoryItem(string categoryId, string libraryItemId, string language)
        {
            var result = Query(li => li.Id == libraryItemId && li.Categories.Any(c => c.Id == categoryId))
                .Take(1)
                .Select(li => new LibraryItemWithLanguage
                {
                    LibraryItem = li,
                    MeasurementData = li.MeasurementData,
                    SubstanceData = li.SubstanceData,
                    SubstanceLanguageSpecificData = li.SubstanceLanguageSpecificData
                                                                    .OrderByDescending(lsd => lsd.Language == language)
                                                                    .ThenByDescending(lsd => lsd.Language == li.Library.Data.DefaultLanguage)
                                                                    .FirstOrDefault()
                }).FirstOrDefault();
            if (result != null)
            {
                DataContext.Entry(result.SubstanceLanguageSpecificData).Reference(d => d.CustomData).Load();
                DataContext.Entry(result.SubstanceLanguageSpecificData).Reference(d => d.GhsData).Load();
                DataContext.Entry(result.MeasurementData).Reference(md => md.ProcessedSpectrum).Load();
                if (result.SubstanceLanguageSpecificData.GhsData != null)
                {
                    DataContext.Entry(result.SubstanceLanguageSpecificData.GhsData).Collection(d => d.GhsClassification).Load();
                    DataContext.Entry(result.SubstanceLanguageSpecificData.GhsData).Collection(d => d.GhsPrecautionary).Load();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns ids only for items whose newest row within the requested version is licensed and
        /// not Deleted; a licensed older row does not count if the newest row is unlicensed.
        /// </summary>
        public IEnumerable<string> GetLicensedItemIds(string libraryId, int libraryVersion)
        {
            return Query(li => li.LibraryId == libraryId &&
                         li.LibraryVersion <= libraryVersion &&
                         !li.Library.State.HasFlag(LibraryState.DiscardedVersion))
                .GroupBy(k => k.Id, e => e)
                .Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault())
                .Where(li => li.IsLicensed && !li.State.HasFlag(LibraryItemState.Deleted))
                .Select(li => li.Id);
        }

        /// <summary>
        /// Returns every stored row of the item, across versions, in any library whose
        /// highest-versioned row is in Draft state; the library check is a correlated subquery
        /// evaluated per item row.
        /// </summary>
        public IQueryable<LibraryItem> GetDraftLibraryItems(string libraryItemId)
        {
            return Query(li => li.Id == libraryItemId &&
                DataContext.Libraries
                    .Where(library => library.Id == li.LibraryId)
                    .OrderByDescending(library => library.Version)
                    .FirstOrDefault()
                    .State == LibraryState.Draft);
        }
    }
}
