using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
#if false // duplicate of the public IHeartbeatRepository in IHeartbeatRepository.cs, which is the one built
	internal interface IHeartbeatRepository : IRepository<NorviViaDbContext, Heartbeat> {
		void Update(Heartbeat currentHeartbeat, Heartbeat heartbeat, string userName);
 } 
	
#endif
	[InstancePerDependency]
	class HeartbeatRepository : RepositoryBase<NorviViaDbContext, Heartbeat>, IHeartbeatRepository { 

		public HeartbeatRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) {

		}

		/// <summary>
		/// Passes straight to the base update. Unlike DeviceInfoRepository, userName has no default
		/// here and must be supplied.
		/// </summary>
		public void Update(Heartbeat currentHeartbeat, Heartbeat heartbeat, string userName)
		{
			base.Update(currentHeartbeat, heartbeat, userName);
		}
	}
}
