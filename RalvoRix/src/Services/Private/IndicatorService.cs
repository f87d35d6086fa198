/*
 * Persists and reads indicator records through a repository chosen by access mode. After each
 * create or update, it adds the indicator to the current audit entry as a device entity when an
 * entry is active. Reads use the caller's access mode, except IndicatorExists, which reads in
 * ReadOnly mode.
 */
using System;
using RalvoRix.Db.Models;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DorriNo.Common.Audit;
using DorriNo.Common.Autofac;
using RalvoRix.Db.Data;
using DorriNo.Common.Db;
using RalvoRix.Db.Repositories;
using AuditLogService.Dto;
using AuditLogService.Extensions;

namespace RalvoRix.Services.Private
{
    [InstancePerRequest]
    public class IndicatorService : IIndicatorService
    {
        private readonly Func<AccessMode, IIndicatorRepository> repositoryProvider;
        private readonly IAuditContext _auditContext;

        public IndicatorService(Func<AccessMode, IIndicatorRepository> repositoryProvider, IAuditContext auditContext)
        {
            this.repositoryProvider = repositoryProvider;
            _auditContext = auditContext;
        }

        public void CreateIndicator(Indicator indicator, string userName)
        {
            repositoryProvider(AccessMode.ReadWrite).Add(indicator, userName, false);
            // The audit step is skipped when no audit entry is active.
            _auditContext.Entry?.AddEntity(AuditLogService.Db.Data.Entity.Types.Device, indicator.IndicatorId, -1, obj: indicator);
        }

        public IEnumerable<IndicatorInfo> GetIndicators(string[] indicatorIds, int onlineTimespanSeconds, AccessMode accessMode)
        {
            // ToList executes the query within this call rather than returning it deferred.
            return repositoryProvider(accessMode).GetInfo(indicatorIds, onlineTimespanSeconds).ToList();
        }

        public Indicator GetIndicator(string id, AccessMode accessMode)
        {
            return repositoryProvider(accessMode).GetById(id);
        }

        public bool IndicatorExists(string id)
        {
            // Existence is tested by loading the entity by id; a null result means it is absent.
            return repositoryProvider(AccessMode.ReadOnly).GetById(id) != null;
        }

        public void UpdateIndicator(Indicator indicatorToUpdate, string userName)
        {
            repositoryProvider(AccessMode.ReadWrite).Update(indicatorToUpdate, userName);
            // As in CreateIndicator, the updated indicator object is attached to the audit entry
            // only when one exists.
            _auditContext.Entry?.AddEntity(AuditLogService.Db.Data.Entity.Types.Device, indicatorToUpdate.IndicatorId, -1, obj: indicatorToUpdate);
        }
    }
}
