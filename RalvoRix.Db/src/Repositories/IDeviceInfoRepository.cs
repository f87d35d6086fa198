/*
 * Adds a lookup by indicator id and an update that takes the stored and changed entities plus an
 * optional user name.
 */
using DorriNo.Common.Db;
using RalvoRix.Db.Data;

namespace RalvoRix.Db.Repositories
{
    public interface IDeviceInfoRepository : IRepository<NorviViaDbContext, DeviceInfo>
    {
        DeviceInfo Get(string indicatorId);
        void Update(DeviceInfo originalEntity, DeviceInfo updatedEntity, string userName = "");
    }
}
