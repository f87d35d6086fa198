/*
 * A named, reusable settings set: every SettingsDto field plus a template name and created and
 * updated audit fields. UpdatedDate is nullable, unlike CreatedDate.
 */
using System;

namespace RalvoRix.Dto
{
    public class SettingsTemplateDto : SettingsDto
    {
        public string TemplateName { get; set; }

        public DateTime CreatedDate { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public string UpdatedBy { get; set; }
    }
}
