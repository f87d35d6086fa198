/*
 * Reads library rows from the measurement database, where each row is identified by an Id plus a
 * Version, through the Query and DbSet helpers inherited from the base repository. Most methods
 * decide which version to use: the newest overall, the newest in a given state, the newest not
 * discarded, or the newest a user can see. A version is visible to a user when it is not checked
 * out, or is checked out to that user. GetVersions combines these lookups into one summary of
 * published and draft versions. Two projections add language-specific data and a count of live
 * items.
 */
using MeasurementService.Db.Data;
using MeasurementService.Db.Repositories;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MeasurementService.Db.Models;

namespace MeasurementService.Db.Repositories
{
    [InstancePerDependency]
    internal class LibraryRepository : DorriNo.Common.Db.SelectTenantRepositoryBase<MeasurementDbContext, Library>, ILibraryRepository
    {
        public LibraryRepository(IEnumerable<IDatabaseFactory<MeasurementDbContext>> databaseFactories, AccessMode accessMode) : base(databaseFactories, accessMode, DatabaseType.MeasurementDatabase)
        {
        }

        public Library GetPublished(string id)
        {
            // State is compared with ==, so a row whose Published flag is combined with other
            // flags does not match, unlike the HasFlag checks elsewhere.
            return Query(s => s.Id == id && s.State == LibraryState.Published).IncludeAll().FirstOrDefault();
        }

        public bool Exists(string id)
        {
            return Query(s => s.Id == id).Any();
        }

        public Library Get(string libraryId, int libraryVersion)
        {
            return GetById(libraryId, libraryVersion);
        }

        public Library Get(string libraryId)
        {
            // Takes the highest version in any state, discarded ones included, and returns null if
            // the id has no rows.
            return Query(l => l.Id == libraryId).OrderByDescending(l => l.Version).FirstOrDefault();
        }
        public Library Get(string libraryId, LibraryState state)
        {
            return Query(l => l.Id == libraryId && l.State == state).OrderByDescending(l => l.Version).FirstOrDefault();
        }
        public int GetLatestVersionNo(string libraryId)
        {
            // DefaultIfEmpty makes Max return 0 when no version is left, so 0 means none. For
            // example, versions 1, 2 and 3 with version 3 discarded give 2.
            return Query(l => l.Id == libraryId && !l.State.HasFlag(LibraryState.DiscardedVersion))
                .OrderByDescending(l => l.Version)
                .Select(l => l.Version)
                .DefaultIfEmpty()
                .Max();
        }
        public int GetNextVersionNo(string libraryId)
        {
            // Discarded versions count here, so a number is never handed out twice. For example,
            // versions 1 to 3 with 3 discarded give 4, and an unknown id gives 1.
            return Query(l => l.Id == libraryId)
                .OrderByDescending(l => l.Version)
                .Select(l => l.Version)
                .DefaultIfEmpty()
                .Max() + 1;
        }
        public LibraryVersions GetVersions(string libraryId, string userName)
        {
            // If this is 0 because no version remains, the query normally matches nothing and the
            // method returns null.
            var latestVersion = GetLatestVersionNo(libraryId);
            var query = Query(lv => lv.Id == libraryId && lv.Version == latestVersion);

            // Both subqueries scan every version of the library, not just the latest row the outer
            // query selects.
            var libraryVersions = query.Select(l => new LibraryVersions() 
            {
                CheckedOutTo = l.CheckedOutTo,
                State = l.State,
                PublishedVersion = (DbSet.Where(lv => lv.Id == libraryId && lv.CheckedOutTo == null && lv.State.HasFlag(LibraryState.Published)).Select(lv => lv.Version).DefaultIfEmpty().Max()),
                DraftVersion = (DbSet.Where(lv => lv.Id == libraryId && (lv.CheckedOutTo == null || lv.CheckedOutTo == userName) && lv.State.HasFlag(LibraryState.Draft)).Select(lv => lv.Version).DefaultIfEmpty().Max())
            }).FirstOrDefault();

            if (libraryVersions != null)
            {
                // A draft older than the newest published version is hidden. For example, draft 2
                // and published 3 give a null draft.
                if (libraryVersions.DraftVersion < libraryVersions.PublishedVersion)
                {
                    libraryVersions.DraftVersion = null;
                }
                // A value of 0 comes from DefaultIfEmpty when no row matched, so it is turned into
                // null.
                if (libraryVersions.DraftVersion == 0)
                {
                    libraryVersions.DraftVersion = null;
                }
                if (libraryVersions.PublishedVersion == 0)
                {
                    libraryVersions.PublishedVersion = null;
                }
                libraryVersions.AllPublishedVersions = GetAllPublishedVersions(libraryId);
            }

            return libraryVersions;
        }

        private List<int> GetAllPublishedVersions(string libraryId)
        {
            // The list is returned in no particular order.
            return Query(lv => lv.Id == libraryId && lv.CheckedOutTo == null && lv.State.HasFlag(LibraryState.Published)).Select(lv => lv.Version).ToList();
        }
        public int GetLatestVersionNo(string libraryId, string userName)
        {
            // This works like the single-argument overload, but it also skips versions checked out
            // to other users.
            return Query(l => l.Id == libraryId && (l.CheckedOutTo == null || l.CheckedOutTo == userName) && !l.State.HasFlag(LibraryState.DiscardedVersion))
                .OrderByDescending(l => l.Version)
                .Select(l => l.Version)
                .DefaultIfEmpty()
                .Max();
        }
        public LibraryWithExtendedInfo GetWithExtendedInfo(string libraryId, int libraryVersion, string language, string userName)
        {
            // Returns null when the version does not exist or is checked out to someone else.
            var query = Query(l => l.Id == libraryId && l.Version == libraryVersion && (l.CheckedOutTo == userName || l.CheckedOutTo == null))
                 .Select(l => new LibraryWithExtendedInfo()
                 {
                     Library = l,
                     LibraryData = l.Data,
                     LanguageSpecificData = l.LanguageSpecificData.OrderByDescending(lsd => lsd.Language == language).ThenByDescending(lsd => lsd.Language == l.Data.DefaultLanguage).FirstOrDefault(),
                     Languages = l.LanguageSpecificData.Select(lsd => lsd.Language),
                     ItemCount = DataContext.LibraryItems.Where(li => li.LibraryId == l.Id && li.LibraryVersion <= l.Version && !li.Library.State.HasFlag(LibraryState.DiscardedVersion)).GroupBy(k => k.Id).Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault()).Where(li => !li.State.HasFlag(LibraryItemState.Deleted)).Count()
                 });

            return query.FirstOrDefault();
        }
        public IList<string> GetLanguages(string libraryId, int libraryVersion, string userName)
        {
            return Query(l => l.Id == libraryId && l.Version == libraryVersion && (l.CheckedOutTo == userName || l.CheckedOutTo == null))
                .SelectMany(l => l.LanguageSpecificData.Select(lsd => lsd.Language)).ToList();
        }

        /// <summary>
        /// Only passes the call on to the base Update.
        /// </summary>
        public new void Update(Library existingLibrary, Library library, string userName)
        {
            base.Update(existingLibrary, library, userName);
        }

        public IQueryable<LibraryWithExtendedInfo> GetLibraries(string language)
        {
            // Skips mirror and discarded rows and keeps the newest remaining version of each
            // library. Libraries whose newest version is Deleted are dropped. The query is
            // returned without running, so callers can add filters or paging before it executes.
            return Query(l => !l.State.HasFlag(LibraryState.Mirror) && !l.State.HasFlag(LibraryState.DiscardedVersion)).GroupBy(k => k.Id).Select(g => g.OrderByDescending(i => i.Version).FirstOrDefault())
                .Where(l => !l.State.HasFlag(LibraryState.Deleted))
                .Select(l => new LibraryWithExtendedInfo()
                {
                    Library = l,
                    LibraryData = l.Data,
                    LanguageSpecificData = l.LanguageSpecificData.OrderByDescending(lsd => lsd.Language == language).ThenByDescending(lsd => lsd.Language == l.Data.DefaultLanguage).FirstOrDefault(),
                    Languages = l.LanguageSpecificData.Select(lsd => lsd.Language),
                    ItemCount = DataContext.LibraryItems.Where(li => li.LibraryId == l.Id && li.LibraryVersion <= l.Version && !li.Library.State.HasFlag(LibraryState.DiscardedVersion)).GroupBy(k => k.Id).Select(g => g.OrderByDescending(li => li.LibraryVersion).FirstOrDefault()).Where(li => !li.State.HasFlag(LibraryItemState.Deleted)).Count()
                });
        }
    }
}
