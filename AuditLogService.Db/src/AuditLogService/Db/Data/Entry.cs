/*
 * Entry is the audit record Entity Framework maps; its typed Id, Version and Initiator are
 * NotMapped, and int or string properties read from and write through them as the stored columns.
 * EntryEntity is one row of the entry's scope, keyed by entry id and Order, and flattens a
 * VersionedEntity into columns. AddEntity appends rows numbered by the current Scope size. EntryId
 * and EntryVersion are typed int wrappers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DorriNo.Common;
using DorriNo.Common.Db;
using DorriNo.Common.Types;
using DorriNo.Common.Utils;


namespace AuditLogService.Db.Data
{
    public class Entry
    {
        /// <summary>
        /// The column properties below read and modify these objects, so they must exist before
        /// Entity Framework sets column values; Scope is not created here and must be assigned
        /// before AddEntity is called.
        /// </summary>
        public Entry()
        {
            Id = new EntryId();
            Version = new EntryVersion();
            Initiator = new Actor();
        }

        /// <summary>
        /// The database assigns this identity; its setter replaces Id, so the generated key becomes
        /// visible through the typed Id.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("Id")]
        public int IdInt
        {
            get => Id.Value;
            set => Id = new EntryId(value);
        }

        [NotMapped]
        public EntryId Id { get; set; }

        [Column("Version")]
        public int VersionInt
        {
            get => Version.Value;
            set => Version = new EntryVersion(value);
        }

        [NotMapped]
        public EntryVersion Version { get; set; }

        /// <summary>
        /// The setter changes Type on the existing Initiator object, so every Entry sharing that
        /// Actor, such as one made by ShallowCopy, sees the change.
        /// </summary>
        [IgnoreCompare]
        [Column("InitiatorType")]
        public string InitiatorTypeString
        {
            get => Initiator.Type.ToString();
            set => Initiator.Type = value.ParseEnum<Actor.Types>();
        }

        [IgnoreCompare]
        public string InitiatorId
        {
            get => Initiator.Id.ToString();
            set => Initiator.Id = new ActorId(value);
        }

        [NotMapped]
        public Actor Initiator { get; set; }

        public string Operation { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime VersionTime { get; set; }
        public DateTime? EndTime { get; set; }
        public List<EntryEntity> Scope { get; set; }

        /// <summary>
        /// The copy shares the Id, Version and Initiator objects and the Scope list with the
        /// original, so adding to the copy's Scope also adds to the original.
        /// </summary>
        public Entry ShallowCopy()
        {
            
            return new Entry
                {
                    Id = Id,
                    Version = Version,
                    Initiator = Initiator,
                    Operation = Operation,
                    StartTime = StartTime,
                    VersionTime = VersionTime,
                    EndTime = EndTime,
                    Scope = Scope
                };
        }

        /// <summary>
        /// Builds a scope row without adding it. A null version stays null, while a null state
        /// still yields an EntityState object. The row's EntryVersion keeps its default, and the
        /// default VersionedEntity built by the EntryEntity constructor is replaced. Example:
        /// entryIdInt 5 and order 2 give the row key (5, 2).
        /// </summary>
        public static EntryEntity CreateEntity(
            int entryIdInt, 
            int order,
            Entity.Types entityType, 
            string id,
            int? version = null,
            string state = null,
            BaseModel baseModel = null)
        {
            return new EntryEntity
                {
                    EntryIdInt = entryIdInt,
                    Order = order,
                    VersionedEntity = new VersionedEntity(
                        new Entity(entityType, new EntityId(id)),
                        version == null ? null : new EntityVersion((int)version),
                        new EntityState(state),
                        baseModel)
                };
        }

        public void AddEntity(
            Entity.Types entityType,
            string id,
            int? version = null,
            string state = null,
            BaseModel baseModel = null)
        {
            // Order is the Scope count before adding, so rows are numbered 0, 1, 2 in insertion
            // order; the row takes IdInt as it is at call time.
            Scope.Add(CreateEntity(
                IdInt,
                Scope.Count,
                entityType,
                id,
                version,
                state,
                baseModel));
        }
    }

    /// <summary>
    /// Scope rows have a composite key of entry id (order 0) and Order (order 1).
    /// </summary>
    [Table("EntryScope")]
    public class EntryEntity
    {
        /// <summary>
        /// Supplies a placeholder VersionedEntity (Unknown type, empty id, CreatedDate set to local
        /// DateTime.Now) so the column setters have an object to write into when rows load.
        /// </summary>
        public EntryEntity()
        {
            EntryId = new EntryId();
            EntryVersion = new EntryVersion();
            VersionedEntity = new VersionedEntity(
                new Entity(Entity.Types.Unknown, new EntityId("")),
                new EntityVersion(),
                new EntityState(),
                DateTime.Now,
                string.Empty,
                null,
                null);
        }

        [Key]
        [Column("EntryId", Order = 0)]
        [ForeignKey("Entry")]
        public int EntryIdInt
        {
            get => EntryId.Value;
            set => EntryId = new EntryId(value);
        }

        [NotMapped]
        public EntryId EntryId { get; set; }


        [Key]
        [Column(Order = 1)]
        public int Order { get; set; }


        [Column("EntryVersion")]
        public int EntryVersionInt
        {
            get => EntryVersion.Value;
            set => EntryVersion = new EntryVersion(value);
        }

        [NotMapped]
        public EntryVersion EntryVersion { get; set; }


        [IgnoreCompare]
        [Column("EntityType")]
        public string EntityTypeString
        {
            get => VersionedEntity.Entity.Type.ToString();
            // Enum.TryParse does not throw: text that fails to parse leaves result at its default,
            // Unknown, and it is case-sensitive.
            set { Enum.TryParse(value, out Entity.Types result); VersionedEntity.Entity.Type = result; }
        }

        [IgnoreCompare]
        [Column("EntityId")]
        public string EntityIdString
        {
            get => VersionedEntity.Entity.Id.ToString();
            set => VersionedEntity.Entity.Id = new EntityId(value);
        }

        /// <summary>
        /// A null column maps to no EntityVersion object, and back.
        /// </summary>
        public int? EntityVersion
        {
            get => VersionedEntity.Version?.Value;
            set => VersionedEntity.Version = value == null ? null : new EntityVersion((int)value);
        }

        public string EntityState
        {
            // Reads through State, which CreateEntity and the constructor always set.
            get => VersionedEntity.State.Value;
            set => VersionedEntity.State = new EntityState(value);
        }

        public DateTime CreatedDate
        {
            get => VersionedEntity.CreatedDate;
            set => VersionedEntity.CreatedDate = value;
        }

        public string CreatedBy
        {
            get => VersionedEntity.CreatedBy;
            set => VersionedEntity.CreatedBy = value;
        }

        public DateTime? UpdatedDate
        {
            get => VersionedEntity.UpdatedDate;
            set => VersionedEntity.UpdatedDate = value;
        }

        public string UpdatedBy
        {
            get => VersionedEntity.UpdatedBy;
            set => VersionedEntity.UpdatedBy = value;
        }

        [IgnoreCompare]
        public Entry Entry { get; set; }

        /// <summary>
        /// In-memory view of the row: each column property above reads and writes through this
        /// object.
        /// </summary>
        [IgnoreCompare]
        [NotMapped]
        public VersionedEntity VersionedEntity { get; set; }
    }

    public class EntryId : IntId<EntryId, Entry>
    {
        public EntryId() : base(0) { }
        public EntryId(int id) : base(id) { }
        public EntryId(IntId<EntryId, Entry> id) : base(id) { }
    }

    public class EntryVersion : Version<EntryVersion, Entry>
    {
        public EntryVersion()
        {
        }

        public EntryVersion(int version) : base(version)
        {
        }

        public EntryVersion(EntryVersion version) : base(version)
        {
        }
    }
}
