/*
 * Adds a template name and creation and update stamps to the web settings; UpdatedDate may be
 * null.
 */
using System;

namespace WebAppGatewayApi.Indicators.Dto
{
    public class SettingsTemplateWebDto : SettingsWebDto
    {
        public string TemplateName { get; set; }

        public DateTime CreatedDate { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public string UpdatedBy { get; set; }
    }
}
