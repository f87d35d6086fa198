/*
 * Turns Indicator rows into IndicatorInfo summaries in a single projection. The serial number
 * falls back to the plain one when no OEM serial is set, the calibration date comes from the
 * matching DeviceInfo row, and the online flag comes from how old the last heartbeat is.
 */
using System.Data.Entity;
using System.Linq;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Models;

namespace RalvoRix.Db.Repositories
{
    // Do not access this class directly; use Autofac instead
    [InstancePerDependency]
    class IndicatorRepository : RepositoryBase<NorviViaDbContext, Indicator>, IIndicatorRepository
    {
        public IndicatorRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode)
            : base(databaseFactory, accessMode)
        { }

        public System.Collections.Generic.IEnumerable<IndicatorInfo> GetInfo(string[] indicatorIds, int onlineTimespanSeconds)
        {
            // A null id array means no filter, so every indicator is returned; an empty array
            // matches none.
            IQueryable<Indicator> query = (indicatorIds == null) ? Query() : Query(m => indicatorIds.Contains(m.IndicatorId));
            // The projection runs only when enumerated. IsOnline works like this: a heartbeat 90
            // seconds before UtcNow with onlineTimespanSeconds 120 gives 90 < 120, so the
            // indicator is online.
            return query
                .Select(i =>
                new IndicatorInfo
                {
                    IndicatorId = i.IndicatorId,
                    ContactInfo = i.ContactInfo,
                    SerialNumber = i.OemSerialNumber ?? i.SerialNumber, // Need to use ?? due to a known issue in EF 6.x: https://entityframework.codeplex.com/workitem/2682
                    Tag = i.Tag,
                    Heartbeat = i.Heartbeat,
                    PairingStatus = i.PairingStatus,
                    CalibrationDate = this.DataContext.DeviceInfo.FirstOrDefault(di => di.IndicatorId == i.IndicatorId).calibrationDate,
                    IsOnline = DbFunctions.DiffSeconds(i.Heartbeat.ServerTimestamp, System.DateTime.UtcNow).Value < onlineTimespanSeconds
                });
        }
    }
}
