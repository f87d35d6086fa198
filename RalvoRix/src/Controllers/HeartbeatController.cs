/*
 * Receives device heartbeats for a tenant and answers each with the server time, the configured
 * heartbeat interval and any pending commands. Post validates and maps the heartbeat, and the
 * heartbeat service records it and reports whether new commands exist. Only then does the
 * controller query the command service for those commands. The two GET actions look up the stored
 * heartbeat by indicator id or by IP address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DorriNo.Common.Db;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using ConfigurationService.Client;
using log4net;
using RalvoRix.Db;
using RalvoRix.Db.Data;
using RalvoRix.Dto;
using RalvoRix.Services;
using IndicatorCommandStatus = RalvoRix.Db.Data.IndicatorCommandStatus;
using System.Web.Http;

namespace RalvoRix.Controllers
{
    [AuthorizationTenantRequired]
    [RoutePrefix("api/heartbeat")]
    public class HeartbeatController : DorriNoApiController
    {
        private readonly IHeartbeatService heartbeatService;
        private readonly ILog logger;
        private readonly IIndicatorCommandService commandService;
        private readonly AppPropertiesBase appProperties;

        public HeartbeatController(IHeartbeatService heartbeatService, ILog logger, IIndicatorCommandService commandService, AppPropertiesBase appProperties)
        {
            this.heartbeatService = heartbeatService;
            this.logger = logger;
            this.commandService = commandService;
            this.appProperties = appProperties;
        }

        /// <summary>
        /// With no HTTP-verb attribute, Web API selects this action for POST from its name prefix.
        /// </summary>
        [Route("")]
        public HeartbeatResponseDto Post(HeartbeatDto heartbeat)
        {
            if (!ModelState.IsValid)
            {
                throw BadRequestException("Bad request.");
            }
            logger.Info($"Heartbeat: IndicatorId={heartbeat.IndicatorId}");
            Heartbeat heartbeatDb = Mapper.Map<HeartbeatDto, Heartbeat>(heartbeat);
            // The returned flag decides whether the command table is queried at all.
            bool hasNewCommands = heartbeatService.Heartbeat(heartbeatDb, GetUserName());

            return CreateHeartbeatResponse(heartbeatDb, hasNewCommands);
        }

        [HttpGet]
        [Route("{indicatorId}")]
        public HeartbeatDto Get(string indicatorId)
        {
            return Mapper.Map<Heartbeat, HeartbeatDto>(heartbeatService.Get(indicatorId));
        }

        [HttpGet]
        [Route("byIp/{ipAddress}")]
        public HeartbeatDto GetByIp(string ipAddress)
        {
            return Mapper.Map<Heartbeat, HeartbeatDto>(heartbeatService.GetByIp(ipAddress));
        }

        private HeartbeatResponseDto CreateHeartbeatResponse(Heartbeat heartbeat, bool commandsCreated)
        {
            IList<IndicatorCommandDto> commands;

            if (commandsCreated)
            {
                // Only commands in state New are read, in read-only mode, and they are sent oldest
                // first by CreatedDate.
                commands = commandService.GetCommands(heartbeat.IndicatorId, IndicatorCommandStatus.New, AccessMode.ReadOnly).OrderBy(i => i.CreatedDate).Select(Mapper.Map<IndicatorCommand, IndicatorCommandDto>).ToList();
            }
            else
            {
                // An empty array keeps Commands non-null when nothing is pending.
                commands = new IndicatorCommandDto[0];
            }

            // Read from the application properties on each response and converted to an integer.
            var heartbeatInterval = appProperties.GetProperty(AppProperties.HeartbeatInterval).IntValue();


            return new HeartbeatResponseDto
            {
                Timestamp = DateTime.UtcNow,
                HeartbeatInterval = heartbeatInterval,
                Commands = commands
            };
        }
    }
}
