using System.Linq ;
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
#if false // duplicate of the public IFileRepository in IFileRepository.cs, which is the one built
	internal interface IFileRepository : IRepository<NorviViaMasterDbContext, File> {
		
		File GetByPath(string filePath);
		
	}
	
#endif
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
