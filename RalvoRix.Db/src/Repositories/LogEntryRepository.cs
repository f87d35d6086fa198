using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
#if false // duplicate of the public ILogEntryRepository in ILogEntryRepository.cs, which is the one built
	internal interface ILogEntryRepository : IRepository<NorviViaDbContext, LogEntry> {
		
		System.Linq.IQueryable<LogEntry> GetByIndicatorId(string indicatorId);
		
	}
	
#endif
	[InstancePerDependency]
	class LogEntryRepository : RepositoryBase<NorviViaDbContext, LogEntry>, ILogEntryRepository { 

		public LogEntryRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) {

		}
		
		public System.Linq.IQueryable<LogEntry> GetByIndicatorId(string indicatorId)
		{
			// Returns an IQueryable so callers can add filtering, ordering or paging before it
			// runs in SQL.
			return Query(entry => entry.IndicatorId == indicatorId) ;
		}
	}
}
