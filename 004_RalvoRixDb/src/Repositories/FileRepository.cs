using System.Linq ;
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
	internal interface IFileRepository : IRepository<NorviViaMasterDbContext, File> {
		
		File GetByPath(string filePath);
		
	}
	
	[InstancePerDependency]
	class FileRepository : RepositoryBase<NorviViaMasterDbContext, File>, IFileRepository { 

		public FileRepository(IDatabaseFactory<NorviViaMasterDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) {

		}
		
		public File GetByPath(string filePath)
		{
			// Exact path match. Returns null when no file matches, and an unordered pick when
			// several share the path.
			return Query(f => f.Path == filePath).FirstOrDefault() ;
		}
	}
}
