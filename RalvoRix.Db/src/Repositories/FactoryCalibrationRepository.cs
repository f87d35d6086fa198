/*
 * Repository for factory calibration records in the master context. The interface adds nothing to
 * IRepository, so every query and update comes from RepositoryBase.
 */
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
	public interface IFactoryCalibrationRepository : IRepository<NorviViaMasterDbContext, FactoryCalibration> { }
	
	[InstancePerDependency]
	public class FactoryCalibrationRepository : RepositoryBase<NorviViaMasterDbContext, FactoryCalibration>, IFactoryCalibrationRepository { 

		public FactoryCalibrationRepository(IDatabaseFactory<NorviViaMasterDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) { }
		
	}
}
