/*
 * Creates, lists, reads and deletes settings templates, identified by name, for a tenant. Actions
 * map between SettingsTemplateDto and the Settings entity and delegate to the template service.
 * Post and DeleteTemplate then commit through the private SaveChanges, which saves the request's
 * audit entry, if any, before the main database unit of work.
 */
using AuditLogService.Db.Data;
using AuditLogService.Services;
using AutoMapper;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using log4net;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core;
using System.Web.Http;

namespace RalvoRix.Controllers
{
    [AuthorizationTenantRequired]
    [RoutePrefix("api/settingstemplates")]
    public class SettingsTemplateController : DorriNoApiController
    {
        private readonly ISettingsTemplateService settingsTemplateService;
        private readonly IUnitOfWork<NorviViaDbContext> unitOfWork;
        private readonly ILog log;
        private readonly IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork;
        private readonly IAuditLogService auditLogService;
        private readonly IAuditContext auditContext;


        public SettingsTemplateController(ISettingsTemplateService settingsTemplateService, IUnitOfWork<NorviViaDbContext> unitOfWork, ILog log,
            IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork, IAuditLogService auditLogService, IAuditContext auditContext)
        {
            this.settingsTemplateService = settingsTemplateService;
            this.unitOfWork = unitOfWork;
            this.log = log;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
            this.auditContext = auditContext;
            this.auditLogService = auditLogService;
        }

        /// <summary>
        /// Updates and commits the audit entry first, then the template changes. Without an audit
        /// entry, only the main database is committed.
        /// </summary>
        private void SaveChanges()
        {
            if (auditContext.Entry != null)
            {
                auditLogService.UpdateEntry(auditContext.Entry);
                auditLogUnitOfWork.SaveChanges();
            }
            unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Without verb attributes, Web API picks the verb from each action's name prefix. So Post,
        /// GetTemplate and DeleteTemplate share the empty route but answer POST, GET and DELETE.
        /// </summary>
        [Route("")]
        public void Post([FromBody] SettingsTemplateDto settingsTemplateDto)
        {
            log.Info($"SettingsTemplate: TemplateName={settingsTemplateDto.TemplateName}");
            Settings settings = Mapper.Map<SettingsTemplateDto, Settings>(settingsTemplateDto);
            // One call covers both creating a new template and updating an existing one. The user
            // name passed on is the authenticated caller's.
            settingsTemplateService.CreateOrUpdateTemplate(settings, GetUserName());
            SaveChanges();
        }

        [Route("list")]
        public IEnumerable<SettingsTemplateDto> GetTemplates()
        {
            // Materialised first: PostgreSQL runs one command at a time on a connection, so users cannot lazy-load while the query is read.
            return Mapper.Map<IEnumerable<Settings>, IList<SettingsTemplateDto>>(settingsTemplateService.GetTemplates().ToList());
        }

        /// <summary>
        /// templateName is bound from the query string, since it is not part of the route.
        /// </summary>
        [Route("")]
        public SettingsTemplateDto GetTemplate(string templateName)
        {
            Settings template = settingsTemplateService.GetTemplate(templateName);
            // A missing template becomes a 404 instead of an empty body.
            if (template == null)
            {
                throw NotFoundException("Item not found.");
            }
            return Mapper.Map<Settings, SettingsTemplateDto>(template);
        }

        [Route("")]
        public void DeleteTemplate(string templateName)
        {
            log.Info($"SettingsTemplate: Delete TemplateName={templateName}");
            // The try covers both the delete and the commit. An Entity Framework
            // ObjectNotFoundException from either becomes a 404 with the same message as
            // GetTemplate.
            try
            {
                settingsTemplateService.DeleteTemplate(templateName);
                SaveChanges();
            }
            catch (ObjectNotFoundException)
            {
                throw NotFoundException("Item not found.");
            }
        }
    }
}
