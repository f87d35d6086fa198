/*
 * An uploaded log batch with a file id and position. Log is Required, so validation rejects a null
 * list, but an empty list passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalvoRix.Dto
{
    public class NewLogDto
    {
        public string FileId { get; set; }
        public Int32 Position { get; set; }

        [Required]
        public List<LogEntryDto> Log { get; set; }
    }
}
