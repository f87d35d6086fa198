/*
 * Asks for one command type across several indicators. Unlike IndicatorCommandDto, which names one
 * IndicatorId, this holds a list of them.
 */
using System.Collections.Generic;

namespace RalvoRix.Dto
{
    public class NewIndicatorCommandDto
    {
        public IList<string> Indicators { get; set; }
        public IndicatorCommandType Type { get; set; }
        public IList<string> IdList { get; set; }
        public bool IsSystemCommand { get; set; }
    }
}
