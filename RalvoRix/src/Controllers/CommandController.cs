/*
 * Web API controller for a tenant's indicator command queue. It reads an indicator's commands with
 * optional date, count or status filters, creates one command per listed indicator, and takes a
 * device's status report for one command. Reads go through IIndicatorCommandService in read-only
 * mode. Writes load entities in read-write mode, and each write action ends with a single call to
 * the private SaveChanges.
 */
using AuditLogService.Db.Data;
using AuditLogService.Services;
using AutoMapper;
using DorriNo.Common.Audit;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using DorriNo.Common.Web.Validation;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using IndicatorCommandStatus = RalvoRix.Dto.IndicatorCommandStatus;
using SyncStatus = RalvoRix.Dto.SyncStatus;

namespace RalvoRix.Controllers
{
    /// <summary>
    /// The command queue of the indicators: the routes of RalvoRix.Client.ICommandApi.
    /// </summary>
    [AuthorizationTenantRequired]
    [RoutePrefix("api/commands")]
    public class CommandController : DorriNoApiController
    {
        private readonly IIndicatorCommandService commandService;
        private readonly IHeartbeatService heartbeatService;
        private readonly IUnitOfWork<NorviViaDbContext> unitOfWork;
        private readonly IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork;
        private readonly IAuditLogService auditLogService;
        private readonly IAuditContext auditContext;

        /// <summary>
        /// There are two separate units of work, one for the indicator database and one for the
        /// audit log, and SaveChanges saves each one in turn.
        /// </summary>
        public CommandController(IIndicatorCommandService commandService, IHeartbeatService heartbeatService, IUnitOfWork<NorviViaDbContext> unitOfWork,
            IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork, IAuditLogService auditLogService, IAuditContext auditContext)
        {
            this.commandService = commandService;
            this.heartbeatService = heartbeatService;
            this.unitOfWork = unitOfWork;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
            this.auditLogService = auditLogService;
            this.auditContext = auditContext;
        }

        /// <summary>
        /// The audit log is saved first, and only when the request produced an audit entry. Then
        /// the indicator data is saved.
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
        /// The indicator's commands, newest first, optionally from/to a creation date and limited in number.
        /// </summary>
        [HttpGet]
        [Route("indicator/{indicatorId}")]
        public IEnumerable<IndicatorCommandDto> Get(string indicatorId, DateTime? fromDate = null, DateTime? toDate = null, int? length = null)
        {
            // The filters are composed on the IQueryable before ToList, so the date bounds,
            // ordering and Take become part of the one query.
            IQueryable<IndicatorCommand> commands = commandService.GetCommands(indicatorId, AccessMode.ReadOnly);
            if (fromDate.HasValue)
            {
                // Both date bounds are inclusive. Given only fromDate, every command created at or
                // after it is returned.
                commands = commands.Where(c => c.CreatedDate >= fromDate.Value);
            }
            if (toDate.HasValue)
            {
                commands = commands.Where(c => c.CreatedDate <= toDate.Value);
            }
            // Ordering comes before Take, so length keeps the newest commands. For example, length
            // 5 returns the five most recently created commands in range, and length 0 returns an
            // empty list.
            commands = commands.OrderByDescending(c => c.CreatedDate);
            if (length.HasValue)
            {
                commands = commands.Take(length.Value);
            }
            // ToList loads the entities first, so the AutoMapper mapping runs in memory and is not
            // translated into the query.
            return commands.ToList().Select(Mapper.Map<IndicatorCommand, IndicatorCommandDto>).ToList();
        }

        [HttpGet]
        [Route("indicator/{indicatorId}/status")]
        public SyncStatus GetCommandSyncStatus(string indicatorId)
        {
            // The service's status is mapped to the Dto SyncStatus.
            return Mapper.Map<SyncStatus>(commandService.GetCommandSyncStatus(indicatorId));
        }

        /// <summary>
        /// Web API attribute routing ranks a literal segment above a parameter, so
        /// indicator/{id}/status reaches GetCommandSyncStatus and not this action. Here the Dto
        /// status is mapped to the Db enum, and the result is neither ordered nor limited.
        /// </summary>
        [HttpGet]
        [Route("indicator/{indicatorId}/{status}")]
        public IEnumerable<IndicatorCommandDto> Get(string indicatorId, IndicatorCommandStatus status)
        {
            return commandService.GetCommands(indicatorId, Mapper.Map<Db.Data.IndicatorCommandStatus>(status), AccessMode.ReadOnly)
                .Select(Mapper.Map<IndicatorCommand, IndicatorCommandDto>).ToList();
        }

        /// <summary>
        /// Queues the command for each of the given indicators.
        /// </summary>
        [HttpPost]
        [Route("")]
        public void Post(NewIndicatorCommandDto newCommand)
        {
            // This creates one command per listed indicator, and all of them are saved together by
            // the one SaveChanges after the loop. An empty Indicators list creates no commands.
            foreach (string indicatorId in newCommand.Indicators)
            {
                // The Dto type is mapped to the Db enum. The caller's user name and IdList are
                // passed unchanged for every indicator.
                commandService.CreateCommand(Mapper.Map<Db.Data.IndicatorCommandType>(newCommand.Type), indicatorId, newCommand.IsSystemCommand, GetUserName(), newCommand.IdList);
            }
            SaveChanges();
        }

        /// <summary>
        /// The device reports a command's status: the command is updated and the device counts as alive.
        /// </summary>
        [HttpPut]
        [Route("{commandId}")]
        [CheckModelForNull]
        public void UpdateCommandStatus(string commandId, UpdateIndicatorCommandDto dto)
        {
            // The command is loaded read-write so that the changes below are tracked and written
            // by SaveChanges.
            IndicatorCommand command = commandService.GetCommand(commandId, AccessMode.ReadWrite);
            if (command == null)
            {
                throw NotFoundException($"No command with id {commandId} found");
            }
            // Only fields present in the body change. A null Status keeps the stored status, and a
            // null DebugInfo keeps the existing debug info.
            if (dto.Status.HasValue)
            {
                command.Status = Mapper.Map<Db.Data.IndicatorCommandStatus>(dto.Status.Value);
            }
            if (dto.DebugInfo != null)
            {
                command.DebugInfo = dto.DebugInfo;
            }
            commandService.UpdateCommand(command, GetUserName());
            // The flag is true only when the status after any update above is Processing. The
            // indicator comes from the stored command, not from the request.
            heartbeatService.CommandHeartbeat(command.IndicatorId, command.Status == Db.Data.IndicatorCommandStatus.Processing, GetUserName());
            SaveChanges();
        }
    }
}
