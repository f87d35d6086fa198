/*
 * Reads and upserts key-value configuration rows, each identified by a realm and a name, through
 * the injected Entity Framework context. AddConfiguration looks a row up before writing, so
 * repeated saves of one Realm/Name pair update a single row.
 */
using ConfigurationService.Repository.Data;
using ConfigurationService.Repository.Interfaces;
using System.Linq;

namespace ConfigurationService.Repository
{
    public class ConfigurationRepository : IConfigurationRepository
    {
        private readonly ConfigurationDbContext _dbContext;

        public ConfigurationRepository(ConfigurationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public Properties GetConfiguration(string realm, string name)
        {
            return _dbContext.Properties.FirstOrDefault(p => p.Realm.Equals(realm) && p.Name.Equals(name));
        }

        public Properties AddConfiguration(Properties properties)
        {
            var confProperties = GetConfiguration(properties.Realm, properties.Name);
            // With no existing row, both timestamps are set and the row is inserted. Otherwise
            // only Value and UpdatedDate change on the tracked row, so its Realm and Name stay as
            // stored.
            if (confProperties == null)
            {
                properties.CreatedDate = System.DateTime.Now;
                properties.Updated = System.DateTime.Now;
                _dbContext.Properties.Add(properties);
            }
            else
            {
                confProperties.Value = properties.Value;
                confProperties.UpdatedDate = System.DateTime.Now;
            }

            // One SaveChanges commits either the insert or the update; the object passed in is
            // returned in both cases.
            _dbContext.SaveChanges();

            return properties;
        }
    }
}
