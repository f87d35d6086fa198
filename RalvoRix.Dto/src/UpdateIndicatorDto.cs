/*
 * The two editable indicator fields: tag and contact info.
 */
using System;

namespace RalvoRix.Dto
{
    public class UpdateIndicatorDto
    {
        public String Tag { get; set; }
        public String ContactInfo { get; set; }
    }
}
