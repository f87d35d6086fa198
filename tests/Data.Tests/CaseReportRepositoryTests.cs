/*
 * Stores two report ids with two versions each in one unit of work, then reads them back in a
 * fresh scope. The test checks that version numbers keep counting past deleted versions and that
 * only a newest version that is Active counts as active.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CaseReportService.Db.Data;
using CaseReportService.Db.Repositories;
using DorriNo.Common.Db;
using Xunit;

namespace Data.Tests
{
    [Collection("Database")]
    public class CaseReportRepositoryTests
    {
        /// <summary>
        /// Each report has one item whose value is "m" plus the version, so "m2" shows that version
        /// 2 was read.
        /// </summary>
        private static CaseReport Report(string id, int version, CaseReportState state) => new CaseReport
        {
            Id = id, Version = version, State = state,
            Items = new List<CaseReportItem> { new CaseReportItem { Order = 0, ItemType = CaseReportItemType.Measurement, ItemValue = "m" + version } }
        };

        [Fact]
        public void ReportVersionsAreNumberedOnAndOnlyTheNewestCountsAsActive()
        {
            using (var request = ServiceRequest.Begin<CaseReportDbContext>("CaseReportService.Db"))
            {
                var reports = request.Repository<ICaseReportRepository>();
                // With no rows for the id, numbering starts at 1.
                Assert.Equal(1, reports.GetNextVersionNo("deleted"));
                reports.Add(Report("deleted", 1, CaseReportState.Active), "admin", false);
                reports.Add(Report("deleted", 2, CaseReportState.Deleted), "admin", false);
                reports.Add(Report("active", 1, CaseReportState.Inactive), "admin", false);
                reports.Add(Report("active", 2, CaseReportState.Active), "admin", false);
                request.Resolve<TenantUnitOfWork<CaseReportDbContext>>().SaveChanges();
            }
            using (var request = ServiceRequest.Begin<CaseReportDbContext>("CaseReportService.Db"))
            {
                var reports = request.Repository<ICaseReportRepository>(AccessMode.ReadOnly);
                // The deleted version 2 still counts, so the next number is 3.
                Assert.Equal(3, reports.GetNextVersionNo("deleted"));
                // Version 1 of "deleted" is Active but its newest version is Deleted, so GetActive
                // is expected to return null, while Get by state still finds version 1.
                Assert.Null(reports.GetActive("deleted"));
                Assert.Equal("m1", reports.Get("deleted", CaseReportState.Active).Items.Single().ItemValue);
                Assert.Equal(2, reports.GetActive("active").Version);
                var active = reports.GetActive().ToList();
                Assert.Equal(new[] { "active" }, active.Select(r => r.Id));
                Assert.Equal("m2", active.Single().Items.Single().ItemValue);
            }
        }
    }
}
