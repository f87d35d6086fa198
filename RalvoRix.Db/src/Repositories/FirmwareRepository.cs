/*
 * Repository for firmware records in the master context. Neither the interface nor the class adds
 * members, so every operation is inherited from RepositoryBase.
 */
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
	public interface IFirmwareRepository : IRepository<NorviViaMasterDbContext, Firmware> { }
	
	[InstancePerDependency]
	public class FirmwareRepository : RepositoryBase<NorviViaMasterDbContext, Firmware>, IFirmwareRepository { 

		public FirmwareRepository(IDatabaseFactory<NorviViaMasterDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) { }
		
	}
}
