/*
 * Pairs a list of indicator ids with a list of library ids.
 */
using System.Collections.Generic;

namespace RalvoRix.Dto
{
    public class LibrariesToIndicatorDto
    {
        public IList<string> IndicatorIds { get; set; }

        public IList<string> LibraryIds { get; set; }
    }
}
