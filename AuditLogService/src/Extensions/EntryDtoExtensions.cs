using System.Collections.Generic;
using AuditLogService.Db.Data;
using AuditLogService.Dto;
using DorriNo.Common.Db;

namespace AuditLogService.Extensions
{
    public static class EntryDtoExtensions
    {
        /// <summary>
        /// Appends an item to the entry's scope, as Entry.AddEntity does on the stored entry: the
        /// type keeps its number, the audit fields come from obj when given.
        /// </summary>
        public static void AddEntity(this EntryDto entry, Entity.Types type, string id, int? version = null, string state = null, BaseModel obj = null)
        {
            var item = new VersionedEntityDto(new EntityDto((EntityTypes)type, new EntityIdDto(id)),
                version == null ? null : new EntityVersionDto((int)version),
                new EntityStateDto(state),
                obj?.CreatedDate ?? default, obj?.CreatedBy, obj?.UpdatedDate, obj?.UpdatedBy);
            entry.Scope = entry.Scope ?? new List<VersionedEntityDto>();
            entry.Scope.Add(item);
        }

        /// <summary>
        /// The form MeasurementService's LibraryService calls, the operation being the item's state; positional
        /// calls with nulls pick the form above.
        /// </summary>
        public static void AddEntity(this EntryDto entry, Entity.Types type, string id, string operation, object modelObject, int? version = null)
        {
            entry.AddEntity(type, id, version, operation, modelObject as BaseModel);
        }
    }
}
