/*
 * Adds queries for library rows by indicator or by library id and version, a single lookup for one
 * indicator, library and version, and a per-indicator listing of libraries with indicator counts.
 */
using System.Collections.Generic;
using System.Data.Entity;
using DorriNo.Common;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Models;

namespace RalvoRix.Db.Repositories
{
    public interface IIndicatorLibraryRepository : IRepository<NorviViaDbContext, IndicatorLibrary>
    {
        IEnumerable<IndicatorLibrary> GetByIndicator(string indicatorId);
        IEnumerable<IndicatorLibraryWithIndicatorCount> GetWithIndicatorCount(string indicatorId);
        IEnumerable<IndicatorLibrary> GetByLibrary(string libraryId, int libraryVersion);
        IndicatorLibrary GetByIndicatorAndLibrary(string indicatorId, string libraryId, int libraryVersion);
    }
}
