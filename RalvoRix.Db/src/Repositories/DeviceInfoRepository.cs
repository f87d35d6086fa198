using System.Linq ;
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
#if false // duplicate of the public IDeviceInfoRepository in IDeviceInfoRepository.cs, which is the one built
	/// <summary>
	/// Device information is looked up by the indicator it belongs to.
	/// </summary>
	internal interface IDeviceInfoRepository : IRepository<NorviViaDbContext, DeviceInfo> { 
		
		DeviceInfo Get(string indicatorId);
		
	}
	
#endif
	[InstancePerDependency]
	class DeviceInfoRepository : RepositoryBase<NorviViaDbContext, DeviceInfo>, IDeviceInfoRepository { 

		public DeviceInfoRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) {

		}
		
		public DeviceInfo Get(string indicatorId)
		{
			// Returns null when no device information exists for the indicator.
			return Query(di => di.IndicatorId == indicatorId).IncludeAll().FirstOrDefault() ;
		}
		
		public void Update(DeviceInfo originalEntity, DeviceInfo updatedEntity, string userName = "")
		{
			base.Update(originalEntity, updatedEntity, userName);
			// SetValues copies every scalar, key included, so the child's IndicatorId is set
			// first. Both storage objects must be non-null.
			updatedEntity.storage.IndicatorId = updatedEntity.IndicatorId;
			DataContext.Entry(originalEntity.storage).CurrentValues.SetValues(updatedEntity.storage);
		}
	}
}
