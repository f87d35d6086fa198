using DorriNo.Common.Db;
using MeasurementService.Db.Data;

namespace MeasurementService.Db.Repositories
{
    /// <summary>
    /// Result matches are read and removed by their int Id through the base members.
    /// </summary>
    public interface IMeasurementResultMatchRepository : IRepository<MeasurementDbContext, MeasurementResultMatch>
    {
    }
}
