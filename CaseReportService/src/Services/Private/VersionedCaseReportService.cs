/*
 * Keeps case reports as versioned rows. Adding a report or updating one always inserts a new
 * Active row with the next version number of its Id. An update first marks the loaded previous row
 * Inactive, and a removal marks the active row Deleted. Each call takes a fresh repository from
 * the factory, in ReadOnly mode for reads and ReadWrite for changes. Every change, and every
 * print, is added to the request's audit entry when there is one, and that entry is then passed to
 * the audit log service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AuditLogService.Extensions;
using AuditLogService.Services;
using AutoMapper;
using CaseReportService.Db.Data;
using CaseReportService.Db.Repositories;
using CaseReportService.Dto;
using DorriNo.Common.Audit;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;
using Entity = AuditLogService.Db.Data.Entity;

namespace CaseReportService.Services.Private
{
    /// <summary>
    /// Each change is recorded in the request's audit entry (sent by the gateway's Audit attribute), as BlobController
    /// records blobs.
    /// </summary>
    [InstancePerRequest]
    internal class VersionedCaseReportService : ICaseReportService
    {
        /// <summary>
        /// A factory giving a repository for an access mode; methods call it each time instead of
        /// holding a repository.
        /// </summary>
        private readonly Func<AccessMode, ICaseReportRepository> caseReportRepository;
        /// <summary>
        /// Its Entry is null when the request brought no audit entry, and then nothing is audited.
        /// </summary>
        private readonly IAuditContext auditContext;
        private readonly IAuditLogService auditLogService;

        public VersionedCaseReportService(Func<AccessMode, ICaseReportRepository> caseReportRepository, IAuditContext auditContext, IAuditLogService auditLogService)
        {
            this.caseReportRepository = caseReportRepository;
            this.auditContext = auditContext;
            this.auditLogService = auditLogService;
        }

        public AddCaseReportResultDto AddCaseReport(CaseReportDto caseReportDto, string userName)
        {
            // A DTO without an Id gets a new GUID string as its Id.
            var caseReport = Add(caseReportDto, caseReportDto.Id ?? Guid.NewGuid().ToString(), userName);
            return new AddCaseReportResultDto { Id = caseReport.Id, Version = caseReport.Version };
        }

        public UpdateCaseReportResultDto UpdateCaseReport(CaseReportDto caseReportDto, string userName)
        {
            var repository = caseReportRepository(AccessMode.ReadWrite);
            var previous = repository.Get(caseReportDto.Id);
            // An Id with no stored report returns null and adds nothing.
            if (previous == null)
                return null;
            // Sets the old row Inactive before the new row is added Active, so that after saving
            // only the new version of the Id is active.
            previous.State = CaseReportState.Inactive;
            var caseReport = Add(caseReportDto, caseReportDto.Id, userName);
            return new UpdateCaseReportResultDto { Id = caseReport.Id, Version = caseReport.Version };
        }

        /// <summary>
        /// Changes no data; a print of an active report is only recorded in the audit entry.
        /// </summary>
        public bool PrintCaseReport(string caseReportId)
        {
            var caseReport = caseReportRepository(AccessMode.ReadOnly).GetActive(caseReportId);
            if (caseReport != null)
                Audit(caseReport);
            return caseReport != null;
        }

        public IList<CaseReportInfoDto> GetCaseReportInfoList()
        {
            // Lists all active reports as info DTOs, each with its Html-derived Description.
            return Mapper.Map<List<CaseReportInfoDto>>(caseReportRepository(AccessMode.ReadOnly).GetActive().ToList());
        }

        public CaseReportDto GetCaseReport(string caseReportId, int? caseReportVersion)
        {
            var repository = caseReportRepository(AccessMode.ReadOnly);
            // With a version, the row comes from Get with that exact version rather than from
            // GetActive.
            var caseReport = caseReportVersion == null ? repository.GetActive(caseReportId) : repository.Get(caseReportId, caseReportVersion.Value);
            return caseReport == null ? null : Mapper.Map<CaseReportDto>(caseReport);
        }

        public bool RemoveCaseReport(string caseReportId, string userName)
        {
            var repository = caseReportRepository(AccessMode.ReadWrite);
            var caseReport = repository.GetActive(caseReportId);
            if (caseReport == null)
                return false;
            caseReport.State = CaseReportState.Deleted;
            // The row is kept with state Deleted and not removed, and the user name is passed to
            // the update.
            repository.Update(caseReport, userName);
            Audit(caseReport);
            return true;
        }

        /// <summary>
        /// Holds the steps that both adding and updating share: map, set Id, version and state,
        /// then add and audit. The Id passed in replaces any Id the mapping set.
        /// </summary>
        private CaseReport Add(CaseReportDto caseReportDto, string id, string userName)
        {
            var repository = caseReportRepository(AccessMode.ReadWrite);
            var caseReport = Mapper.Map<CaseReport>(caseReportDto);
            caseReport.Id = id;
            // The repository works out the version number from the rows already stored for this
            // Id.
            caseReport.Version = repository.GetNextVersionNo(id);
            caseReport.State = CaseReportState.Active;
            repository.Add(caseReport, userName, false);
            Audit(caseReport);
            return caseReport;
        }

        /// <summary>
        /// Adds the report under its Id, Version and state name, for example "Deleted", to the
        /// current audit entry. It then sends the updated entry on. With no entry it does nothing.
        /// </summary>
        private void Audit(CaseReport caseReport)
        {
            var entry = auditContext.Entry;
            if (entry == null) return;
            entry.AddEntity(Entity.Types.CaseReport, caseReport.Id, caseReport.Version, caseReport.State.ToString(), caseReport);
            auditLogService.UpdateEntry(entry);
        }
    }
}
