/*
 * Adds an update that takes the stored heartbeat, the new one and a required user name.
 */
using DorriNo.Common.Db;
using RalvoRix.Db.Data;

namespace RalvoRix.Db.Repositories
{
    public interface IHeartbeatRepository : IRepository<NorviViaDbContext, Heartbeat>
    {
        void Update(Heartbeat currentHeartbeat, Heartbeat heartbeat, string userName);
    }
}
