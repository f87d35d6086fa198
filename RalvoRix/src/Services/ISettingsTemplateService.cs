/*
 * Contract for named settings templates: create or update one in a single call, list them all, or
 * fetch or delete one by name.
 */
using System.Collections.Generic;
using RalvoRix.Db.Data;

namespace RalvoRix.Services
{
    public interface ISettingsTemplateService
    {
        void CreateOrUpdateTemplate(Settings settings, string userName);
        IEnumerable<Settings> GetTemplates();
        Settings GetTemplate(string templateName);
        void DeleteTemplate(string templateName);
    }
}
