/*
 * Contract for looking up and upserting configuration rows by realm and name.
 */
using ConfigurationService.Repository.Data;

namespace ConfigurationService.Repository.Interfaces
{
    public interface IConfigurationRepository
    {
        Properties GetConfiguration(string realm, string name);

        Properties AddConfiguration(Properties properties);
    }
}
