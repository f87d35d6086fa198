/*
 * Repository for log positions in the device context, with no members beyond the generic base. The
 * class is internal, so callers reach it through the public interface.
 */
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
	public interface ILogPositionRepository : IRepository<NorviViaDbContext, LogPosition> { }
	
	[InstancePerDependency]
	class LogPositionRepository : RepositoryBase<NorviViaDbContext, LogPosition>, ILogPositionRepository { 

		public LogPositionRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) {

		}
	}
}
