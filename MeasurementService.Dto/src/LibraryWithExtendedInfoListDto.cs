/*
 * Wraps a list of libraries that carry item counts and languages.
 */
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class LibraryWithExtendedInfoListDto
    {
        public IList<LibraryWithExtendedInfoDto> LibrariesWithExtendedInfo { get; set; }
    }
}
