/*
 * Adds lookups of an indicator's latest settings version, typed int? so it can be null, its latest
 * settings, and a template by name.
 */
using DorriNo.Common.Db;
using RalvoRix.Db.Data;
using RalvoRix.Db.Models;

namespace RalvoRix.Db.Repositories
{
    public interface ISettingsRepository : IRepository<NorviViaDbContext, Settings>
    {
        int? GetLatestVersion(string indicatorId);
        Settings GetLatestSettings(string indicatorId);
        Settings GetTemplate(string templateName);
    }
}
