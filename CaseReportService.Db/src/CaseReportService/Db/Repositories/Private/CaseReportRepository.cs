/*
 * Reads versioned case reports, where rows share an Id and differ by Version, and the highest
 * version counts as current. Every lookup builds on the base Query filter and loads Items eagerly.
 */
using System;
using System.Data.Entity;
using System.Linq;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using CaseReportService.Db.Data;

namespace CaseReportService.Db.Repositories.Private
{
    [InstancePerDependency]
    internal class CaseReportRepository : RepositoryBase<CaseReportDbContext, CaseReport>, ICaseReportRepository
    {
        public CaseReportRepository(TenantDatabaseFactory<CaseReportDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode)
        {
        }

        public bool Exists(string id)
        {
            return Query(r => r.Id == id).Any();
        }

        public CaseReport Get(string id, int version)
        {
            return Query(r => r.Id == id && r.Version == version).Include(r => r.Items).FirstOrDefault();
        }

        public CaseReport Get(string id)
        {
            return Query(r => r.Id == id).OrderByDescending(r => r.Version).Include(r => r.Items).FirstOrDefault();
        }

        public CaseReport Get(string id, CaseReportState state)
        {
            // Takes the newest version in the given state, which may be older than the newest
            // version overall.
            return Query(r => r.Id == id).Where(r => r.State == state).OrderByDescending(r => r.Version).Include(r => r.Items).FirstOrDefault();
        }

        public CaseReport GetActive(string id)
        {
            var report = Get(id);

            // Yields null when the newest version is not Active, even if an older version was.
            return report?.State == CaseReportState.Active ? report : null;
        }

        public IQueryable<CaseReport> GetActive()
        {
            // Picks the highest version per Id before filtering, so reports whose newest version
            // is inactive are excluded.
            return Query().GroupBy(r => r.Id).Select(r => r.OrderByDescending(i => i.Version).FirstOrDefault()).Where(r => r.State == CaseReportState.Active).Include(r => r.Items);
        }

        /// <summary>
        /// Returns the next version no the case report can be set to.
        /// </summary>
        public int GetNextVersionNo(string id)
        {
            // DefaultIfEmpty(0) makes an unknown id return 1; versions 1 and 2 give 3.
            return Query(r => r.Id == id).OrderByDescending(r => r.Version).Select(r => r.Version).DefaultIfEmpty(0).Max() + 1;
        }
    }
}
