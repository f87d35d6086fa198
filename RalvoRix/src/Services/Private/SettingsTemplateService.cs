/*
 * Manages named settings templates, which are settings rows with a non-null template name, stored
 * in the same repository as device settings. Saving a template under an existing name adds the new
 * row and deletes the old one. The new row keeps the old row's creation stamps and gets fresh
 * update stamps. Each added or deleted row is recorded on the request's audit entry when one
 * exists.
 */
namespace RalvoRix.Services.Private
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core;
    using System.Linq;
    using AuditLogService.Db.Data;
    using AuditLogService.Dto;
    using AuditLogService.Extensions;
    using DorriNo.Common;
    using DorriNo.Common.Audit;
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using RalvoRix.Db.Data;
    using RalvoRix.Db.Repositories;
    
    /// <inheritdoc />
    [InstancePerRequest]
    public class SettingsTemplateService : ISettingsTemplateService
    {
        private readonly Func<AccessMode, ISettingsRepository> settingsRepositoryProvider;
        private IAuditContext auditContext;
    
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsTemplateService"/> class.
        /// </summary>
        /// <param name="settingsRepositoryProvider">The settings repository provider.</param>
        /// <param name="auditContext">audit context shared with me</param>
        public SettingsTemplateService(Func<AccessMode, ISettingsRepository> settingsRepositoryProvider, IAuditContext auditContext)
        {
            this.settingsRepositoryProvider = settingsRepositoryProvider;
            this.auditContext = auditContext;
        }
    
        /// <summary>
        /// Adds the template row to the audit entry with its version and sync status; returns
        /// quietly when no audit entry is active.
        /// </summary>
        private void AuditSettings(Settings settings)
        {
            EntryDto entryDto = auditContext.Entry;
            if (entryDto == null)
            {
                return;
            }
            entryDto.AddEntity(Entity.Types.IndicatorSettings, settings.Id.ToString(), settings.Version, settings.SyncStatus.ToString(), settings);
        }
        /// <inheritdoc />
        public void CreateOrUpdateTemplate(Settings settings, string userName)
        {
            var settingsRepository = settingsRepositoryProvider(AccessMode.ReadWrite);
            // The previous template with this name, if any, is fetched before the new row is
            // added.
            var existing = settingsRepository.GetTemplate(settings.TemplateName);
            settingsRepository.Add(settings, userName, false);
            AuditSettings(settings);
            // When a template is replaced, the new row takes the old row's creation stamps and
            // gets update stamps, then the old row is deleted and audited too.
            if (existing != null)
            {
                settings.CreatedBy = existing.CreatedBy;
                settings.CreatedDate = existing.CreatedDate;
                settings.UpdatedBy = userName;
                settings.UpdatedDate = DateTime.UtcNow;
                settingsRepository.Delete(existing);
                AuditSettings(existing);
            }
        }
        /// <inheritdoc />
        public IEnumerable<Settings> GetTemplates()
        {
            var settingsRepository = settingsRepositoryProvider(AccessMode.Read);
            // Any settings row with a template name counts as a template, newest first.
            return settingsRepository.Query(s => s.TemplateName != null).OrderByDescending(f => f.CreatedDate);
        }
    
        /// <inheritdoc />
        public Settings GetTemplate(string templateName)
        {
            var settingsRepository = settingsRepositoryProvider(AccessMode.Read);
            return settingsRepository.GetTemplate(templateName);
        }
    
        /// <inheritdoc />
        public void DeleteTemplate(string templateName)
        {
            var settingsRepository = settingsRepositoryProvider(AccessMode.ReadWrite);
            var template = settingsRepository.GetTemplate(templateName);
            if (template == null)
            {
                // Deleting an unknown template name is an error rather than a silent no-op.
                throw new ObjectNotFoundException();
            }
    
            settingsRepository.Delete(template);
            AuditSettings(template);
        }
    }
}
