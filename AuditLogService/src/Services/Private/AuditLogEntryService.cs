using System;
using System.Collections.Generic;
using System.Linq;
using AuditLogService.Db.Data;
using AuditLogService.Db.Repositories;
using AuditLogService.Dto;
using AutoMapper;
using DorriNo.Common.Autofac;
using DorriNo.Common.Db;

namespace AuditLogService.Services.Private
{
    /// <summary>
    /// Registered per request by RegisterAllAttributedTypes, also in the services that load this
    /// assembly; its own mapper, since those services' static mapper lacks the audit log maps.
    /// </summary>
    [InstancePerRequest]
    internal class AuditLogEntryService : IAuditLogService
    {
        private static readonly IMapper Mapper = new MapperConfiguration(MapperConfig.Configure).CreateMapper();

        private readonly Func<AccessMode, IEntryRepository> entryRepository;

        public AuditLogEntryService(Func<AccessMode, IEntryRepository> entryRepository)
        {
            this.entryRepository = entryRepository;
        }

        public EntryDto AddEntry(EntryDto entryDto)
        {
            var entry = Mapper.Map<Entry>(Complete(entryDto));
            return Mapper.Map<EntryDto>(entryRepository(AccessMode.ReadWrite).Add(entry));
        }

        /// <summary>
        /// The stored entry gets the next version, the new version time, the sent end time and the
        /// sent scope: rows it already has take the sent values, rows beyond them are added with
        /// the new entry version.
        /// </summary>
        public EntryDto UpdateEntry(EntryDto entryDto)
        {
            var stored = entryRepository(AccessMode.ReadWrite).Get(new EntryId(entryDto.Id.Id));
            if (stored == null)
                return null;

            var entry = Mapper.Map<Entry>(Complete(entryDto));
            stored.Version = new EntryVersion(stored.Version.Value + 1);
            stored.VersionTime = DateTime.UtcNow;
            stored.EndTime = entry.EndTime;
            var rows = stored.Scope.OrderBy(r => r.Order).ToList();
            foreach (var item in entry.Scope)
            {
                if (item.Order < rows.Count)
                {
                    rows[item.Order].VersionedEntity = item.VersionedEntity;
                }
                else
                {
                    item.EntryVersion = stored.Version;
                    stored.Scope.Add(item);
                }
            }
            return Mapper.Map<EntryDto>(stored);
        }

        public IList<EntryDto> GetEntries()
        {
            return Mapper.Map<List<EntryDto>>(entryRepository(AccessMode.ReadOnly).GetEntries().ToList());
        }

        public EntryDto GetEntry(int entryId)
        {
            var entry = entryRepository(AccessMode.ReadOnly).Get(new EntryId(entryId));
            return entry == null ? null : Mapper.Map<EntryDto>(entry);
        }

        /// <summary>
        /// Callers send an entry without version and end time (AuditAttribute); the map reads both.
        /// </summary>
        private static EntryDto Complete(EntryDto entryDto)
        {
            entryDto.VersionTime = entryDto.VersionTime ?? entryDto.StartTime;
            entryDto.EndTime = entryDto.EndTime ?? "N/A";
            return entryDto;
        }
    }
}
