/*
 * One entity as seen in an entry's scope: the entity, its version and state, who created and last
 * updated it and when, and the entry version it belongs to.
 */
using System;

namespace AuditLogService.Dto
{
	public class VersionedEntityDto
    {
		/// <summary>
		/// Defaults to an Unknown entity, version 0, empty state, DateTime.MinValue, an empty
		/// creator and no update data.
		/// </summary>
		public VersionedEntityDto() 
            : this(new EntityDto(), new EntityVersionDto(), new EntityStateDto(), DateTime.MinValue, "", null, null)
        {

        }

        public VersionedEntityDto(EntityDto entityDto, EntityVersionDto entityVersionDto, EntityStateDto entityStateDto, DateTime createdDate, string createdBy, DateTime? updatedDate, string updatedBy, EntryVersionDto entryVersion = null)
        {
            Entity = entityDto;
            Version = entityVersionDto;
            State = entityStateDto;
            CreatedDate = createdDate;
            CreatedBy = createdBy;
            UpdatedDate = updatedDate;
            UpdatedBy = updatedBy;
            // A null entryVersion becomes a fresh version 0, so EntryVersion is set after
            // construction. The other arguments are stored as given, null included.
            EntryVersion = entryVersion ?? new EntryVersionDto();
        }

        public EntityDto Entity { get; set; }
        
        public EntityVersionDto Version { get; set; }
        
        public EntityStateDto State { get; set; }
        
        public DateTime CreatedDate { get; set; }
        
        public string CreatedBy { get; set; }
        
        public DateTime? UpdatedDate { get; set; }
        
        public string UpdatedBy { get; set; }

        public EntryVersionDto EntryVersion { get; set; }
    }
}
