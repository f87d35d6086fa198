using System.Linq ;
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;
using RalvoRix.Db.Models ;

namespace RalvoRix.Db.Repositories {
	
#if false // duplicate of the public IIndicatorLibraryRepository in IIndicatorLibraryRepository.cs, which is the one built
	internal interface IIndicatorLibraryRepository : IRepository<NorviViaDbContext, IndicatorLibrary> {
		
		System.Collections.Generic.IEnumerable<IndicatorLibrary> GetByIndicator(string indicatorId);
		System.Collections.Generic.IEnumerable<IndicatorLibraryWithIndicatorCount> GetWithIndicatorCount(string indicatorId);
		System.Collections.Generic.IEnumerable<IndicatorLibrary> GetByLibrary(string libraryId, int libraryVersion);
		IndicatorLibrary GetByIndicatorAndLibrary(string indicatorId, string libraryId, int libraryVersion);
		
	}
	
#endif
	[InstancePerDependency]
	class IndicatorLibraryRepository : RepositoryBase<NorviViaDbContext, IndicatorLibrary>, IIndicatorLibraryRepository { 

		public IndicatorLibraryRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) {

		}
		
		public System.Collections.Generic.IEnumerable<IndicatorLibrary> GetByIndicator(string indicatorId)
		{
			// The query is deferred and only runs when enumerated, so the context must still be
			// alive then.
			return Query(m => m.IndicatorId == indicatorId) ;
		}
		
		public System.Collections.Generic.IEnumerable<IndicatorLibraryWithIndicatorCount> GetWithIndicatorCount(string indicatorId)
		{ 
			// The count uses the whole DbSet, not only this indicator's rows, and runs as a
			// subquery in the same SQL. If version 3 of a library is installed on three devices,
			// each of those rows reports IndicatorCount 3.
			return Query(m => m.IndicatorId == indicatorId).Select(m => new IndicatorLibraryWithIndicatorCount { CreatedDate = m.CreatedDate, UpdatedDate = m.UpdatedDate, CreatedBy = m.CreatedBy, UpdatedBy = m.UpdatedBy, Id = m.Id, IndicatorId = m.IndicatorId, Indicator = m.Indicator, LibraryId = m.LibraryId, LibraryVersion = m.LibraryVersion, State = m.State, DownloadDate = m.DownloadDate, IndicatorCount = DbSet.Count(z => z.LibraryId == m.LibraryId && z.LibraryVersion == m.LibraryVersion) } ) ;
		}
		
		public System.Collections.Generic.IEnumerable<IndicatorLibrary> GetByLibrary(string libraryId, int libraryVersion)
		{
			// A library is identified by its id and version together. This returns every device's
			// row for that pair.
			return Query(m => m.LibraryId == libraryId && m.LibraryVersion == libraryVersion) ;
		}
		
		public IndicatorLibrary GetByIndicatorAndLibrary(string indicatorId, string libraryId, int libraryVersion)
		{
			// Null when the device does not have that library version.
			return Query(m => m.IndicatorId == indicatorId && m.LibraryId == libraryId && m.LibraryVersion == libraryVersion).FirstOrDefault() ;
		}
	}
}
