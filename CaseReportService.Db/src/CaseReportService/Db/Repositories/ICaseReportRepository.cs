using DorriNo.Common.Db;
using CaseReportService.Db.Data;
using System.Linq;

namespace CaseReportService.Db.Repositories
{
    /// <summary>
    /// An Id names a report across all its versions. Get(id, version) reads one exact row of the
    /// composite key, while the other lookups pick the newest matching version. GetNextVersionNo
    /// gives the Version to use when storing a new version of an existing Id.
    /// </summary>
    public interface ICaseReportRepository : IRepository<CaseReportDbContext, CaseReport>
    {
        /// <summary>
        /// Checks if the CaseReport exists in the database
        /// </summary>
        /// <param name="id"></param>
        /// <returns>True if it exits False otherwise</returns>
        bool Exists(string id);
        /// <summary>
        /// Gets the CaseReport with the given id and version
        /// </summary>
        /// <param name="id"></param>
        /// <param name="version"></param>
        /// <returns>The CaseReport if it is found, null otherwise</returns>
        CaseReport Get(string id, int version);
        /// <summary>
        /// Gets the CaseReport with with the given id and the newest version
        /// </summary>
        /// <param name="id"></param>
        /// <returns>The CaseReport if found, null otherwise</returns>
        CaseReport Get(string id);
        /// <summary>
        /// Takes a CaseReportState to filter by, for example Active or Deleted.
        /// </summary>
        CaseReport Get(string id, CaseReportState state);
        /// <summary>
        /// Gets the CaseReport with the given id and the newest active version
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CaseReport GetActive(string id);
        /// <summary>
        /// Gets all the active CaseReports, i.e with the newest active version 
        /// </summary>
        /// <returns>A list of all the active CaseReports</returns>
        IQueryable<CaseReport> GetActive();
        /// <summary>
        /// Gets the next available version no for the CaseReport with the given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>CaseReport's next version no</returns>
        int GetNextVersionNo(string id);
    }
}
