/*
 * VersionedEntity bundles an Entity with an optional version and a state, plus BaseModel's created
 * and updated fields. One constructor takes those fields from an existing BaseModel through
 * Assign; the other sets each one explicitly, which EntryEntity uses for its placeholder. The
 * fields are public and mutable, and the scope row columns write into them.
 */
using System;
using DorriNo.Common.Db;


namespace AuditLogService.Db.Data
{
    public class VersionedEntity: BaseModel
    {
        public Entity Entity;
        public EntityVersion Version;
        public EntityState State;

        public VersionedEntity(Entity entity, EntityVersion entityVersion, EntityState entityState, BaseModel baseModel = null)
        {
            Entity = entity;
            Version = entityVersion;
            State = entityState;
            // Copies the audit fields through the inherited Assign, which receives null when no
            // model is given.
            Assign(baseModel);
        }
        

        public VersionedEntity(
            Entity entity,
            EntityVersion entityVersion,
            EntityState entityState,
            DateTime createdDate,
            string createdBy,
            DateTime? updatedDate,
            string updatedBy)
        {
            Entity = entity;
            Version = entityVersion;
            State = entityState;
            CreatedDate = createdDate;
            CreatedBy = createdBy;
            UpdatedDate = updatedDate;
            UpdatedBy = updatedBy;
        }
    }
}
