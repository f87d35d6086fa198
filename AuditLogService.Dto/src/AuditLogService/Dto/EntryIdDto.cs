namespace AuditLogService.Dto
{
	public class EntryIdDto
	{
		/// <summary>
		/// 0 marks an unknown entry; the default constructor copies it into a new instance.
		/// </summary>
		public static readonly EntryIdDto Unknown = new EntryIdDto(0);

		public EntryIdDto()
			: this(Unknown)
		{

		}

		public EntryIdDto(int id)
		{
            Id = id;
		}

        public EntryIdDto(EntryIdDto entryIdDto)
			: this(entryIdDto.Id)
        {

        }

        /// <summary>
        /// Entire entry identifier. Identifies a log entry and determines its history.
        /// </summary>
        public int Id { get; set; }
    }
}
