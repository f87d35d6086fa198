using System.Data.Entity ;
using System.Linq ;
using DorriNo.Common.Autofac ;
using DorriNo.Common.Db;
using RalvoRix.Db.Data ;

namespace RalvoRix.Db.Repositories {
	
#if false // duplicate of the public ISettingsRepository in ISettingsRepository.cs, which is the one built
	internal interface ISettingsRepository : IRepository<NorviViaDbContext, Settings> {
		
		int? GetLatestVersion(string indicatorId);
		Settings GetLatestSettings(string indicatorId);
		Settings GetTemplate(string templateName);
		
	}
	
#endif
	[InstancePerDependency]
	class SettingsRepository : RepositoryBase<NorviViaDbContext, Settings>, ISettingsRepository { 

		public SettingsRepository(IDatabaseFactory<NorviViaDbContext> databaseFactory, AccessMode accessMode) : base(databaseFactory, accessMode) {

		}
		
		public int? GetLatestVersion(string indicatorId)
		{
			return Query(s => s.IndicatorId == indicatorId).Max(s => (int?)s.Version) ;
		}
		
		public Settings GetLatestSettings(string indicatorId)
		{
			// A null maximum means no settings for the device, and null is returned.
			int? latestVersion = GetLatestVersion(indicatorId) ;
			
			if ( !latestVersion.HasValue ) {
				return null;
			}
			
			// The version was read in a separate query, so First throws if that row vanished in
			// between. Users load together with their privileges and user_info.
			return Query(s => s.IndicatorId == indicatorId && s.Version == latestVersion).IncludeAll().Include(p => p.users.Select(u => u.privileges)).Include(p => p.users.Select(u => u.user_info)).First() ;
		}
		
		public Settings GetTemplate(string templateName)
		{
			// Returns null for an unknown template name. The users load eagerly, as for the latest
			// settings.
			return Query(s => s.TemplateName == templateName).IncludeAll().Include(p => p.users.Select(u => u.privileges)).Include(p => p.users.Select(u => u.user_info)).FirstOrDefault() ;
		}
	}
}
