/*
 * Manages which libraries are assigned to which indicators within a tenant. Read actions map
 * library assignments, with or without indicator counts, from the library service. SendToIndicator
 * parses "id/version" keys, then for every library–indicator pair it queues a LibraryToDevice
 * command and records a New assignment. UpdateState applies the library states an indicator
 * reports. Both write actions finish with the private SaveChanges, which commits the request's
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
using System.Web.Http;
using IndicatorCommandType = RalvoRix.Db.Data.IndicatorCommandType;
using IndicatorLibraryState = RalvoRix.Db.Data.IndicatorLibraryState;

namespace RalvoRix.Controllers
{
    [AuthorizationTenantRequired]
    [RoutePrefix("api/indicatorLibraries")]
    public class IndicatorLibraryController : DorriNoApiController
    {
        private readonly IIndicatorLibraryService indicatorLibraryService;
        private readonly IIndicatorCommandService commandService;
        private readonly IUnitOfWork<NorviViaDbContext> unitOfWork;
        private readonly ILog log;
        private readonly IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork;
        private readonly IAuditLogService auditLogService;
        private readonly IAuditContext auditContext;

        public IndicatorLibraryController(IIndicatorLibraryService indicatorLibraryService, IIndicatorCommandService commandService,
            IUnitOfWork<NorviViaDbContext> unitOfWork, ILog log, IUnitOfWork<AuditLogDbContext> auditLogUnitOfWork, IAuditLogService auditLogService, IAuditContext auditContext)
        {
            this.indicatorLibraryService = indicatorLibraryService;
            this.commandService = commandService;
            this.unitOfWork = unitOfWork;
            this.log = log;
            this.auditLogUnitOfWork = auditLogUnitOfWork;
            this.auditContext = auditContext;
            this.auditLogService = auditLogService;
        }

        /// <summary>
        /// Commits the audit entry first, if the request created one, and then the main database.
        /// Each write action calls it once, after all its service calls.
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

        [HttpGet]
        [Route("indicator/{indicatorId}")]
        public IEnumerable<IndicatorLibraryWithIndicatorCountDto> GetByIndicator(string indicatorId)
        {
            return Mapper.Map<IEnumerable<IndicatorLibraryWithIndicatorCountDto>>(indicatorLibraryService.GetWithIndicatorCount(indicatorId));
        }

        [HttpGet]
        [Route("library/{libraryId}/{libraryVersion}")]
        public IEnumerable<IndicatorLibraryDto> GetByLibrary(string libraryId, int libraryVersion)
        {
            return Mapper.Map<IEnumerable<IndicatorLibraryDto>>(indicatorLibraryService.GetByLibrary(libraryId, libraryVersion));
        }

        [HttpGet]
        [Route("indicatorCount/{libraryId}/{libraryVersion}")]
        public int GetIndicatorCount(string libraryId, int libraryVersion)
        {
            return indicatorLibraryService.GetIndicatorCount(libraryId, libraryVersion);
        }


        [HttpPut]
        [Route("sendToIndicator")]
        public void SendToIndicator(LibrariesToIndicatorDto librariesToIndicator)
        {
            // Every library is paired with every indicator, e.g. two libraries and three
            // indicators give six commands and six assignment records.
            foreach (LibraryKey libraryKey in GetLibraryKeys(librariesToIndicator.LibraryIds))
            {
                foreach (string indicatorId in librariesToIndicator.IndicatorIds)
                {
                    log.Info($"Send Library {libraryKey.Id}/{libraryKey.Version} to indicator {indicatorId}");
                    // The command argument is the key rejoined as "id/version", the same form the
                    // client sent.
                    commandService.CreateCommand(IndicatorCommandType.LibraryToDevice, indicatorId, false, GetUserName(),
                        new[] { $"{libraryKey.Id}/{libraryKey.Version}" });

                    // Each assignment starts in state New, alongside the command created for it.
                    IndicatorLibrary indicatorLibrary = new IndicatorLibrary
                    {
                        LibraryId = libraryKey.Id,
                        LibraryVersion = libraryKey.Version,
                        State = IndicatorLibraryState.New,
                        IndicatorId = indicatorId
                    };
                    indicatorLibraryService.AddLibrary(indicatorLibrary, GetUserName());
                }
            }
            // A single commit after both loops, so the commands and assignments for the whole
            // request are saved by one call.
            SaveChanges();
        }

        /// <summary>
        /// Splits each "id/version" string, e.g. "lib7/3" gives Id "lib7" and Version 3. ToList
        /// runs all the parsing up front, so a value without a slash or with a non-numeric version
        /// throws before the first command is created.
        /// </summary>
        private static IList<LibraryKey> GetLibraryKeys(IEnumerable<string> libraries)
        {
            return libraries.Select(libraryId =>
            {
                string[] libraryGroup = libraryId.Split('/');
                return new LibraryKey
                {
                    Id = libraryGroup[0],
                    Version = int.Parse(libraryGroup[1])
                };
            }).ToList();
        }

        [HttpPost]
        [Route("indicator/{indicatorId}/update")]
        public void UpdateState(string indicatorId, [FromBody] IList<LibraryOnIndicatorDto> libraryOnIndicator)
        {
            // The body lists the libraries as the indicator reports them. The indicator id comes
            // from the route and is passed to the service separately.
            IList<IndicatorLibrary> indicatorLibraries = Mapper.Map<IList<IndicatorLibrary>>(libraryOnIndicator);
            indicatorLibraryService.UpdateState(indicatorId, indicatorLibraries, GetUserName());
            SaveChanges();
        }

        /// <summary>
        /// Parsed form of an "id/version" library reference.
        /// </summary>
        public class LibraryKey
        {
            public string Id { get; set; }
            public int Version { get; set; }
        }
    }
}
