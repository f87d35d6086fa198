/*
 * Entity pairs an Entity.Types category with a string EntityId, exposing the base Category and
 * Wrapper as Type and Id. Unlike Actor, it has no parameterless constructor, so callers must give
 * both parts or copy another Entity.
 */
using DorriNo.Common.Types;


namespace AuditLogService.Db.Data
{
    public class Entity : CategorizedWrapper<Entity, Entity.Types, string, EntityId>
    {
        /// <summary>
        /// EntryEntity stores these names as text, and stored text that fails to parse reads back
        /// as Unknown, so renaming a member changes how rows load.
        /// </summary>
        public enum Types
        {
            Unknown,
            CaseReport,
            Measurement,
            Library,
            LibraryItem,
            User,
            Device,
            DeviceSerialNumber,
            Spectroscopist,
            SessionNo,
            Blob,
            FirmwareId,
            FirmwareVersion,
            FileId,
            FilePath,
            InstrumentFileId,
            IndicatorCommand,
            IndicatorSettings,
        }

        public Entity(Types type, EntityId entityId) : base(type, entityId) { }
        public Entity(Entity entity) : base(entity) { }

        public Types Type
        {
            get => Category;
            set => Category = value;
        }

        public EntityId Id
        {
            get => Wrapper;
            set => Wrapper = value;
        }
    }

    public class EntityId : StringId<EntityId, Entity>
    {
        public EntityId() : base("") { }
        public EntityId(string id) : base(id) { }
        public EntityId(EntityId actorId) : base(actorId) { }
    }
}
