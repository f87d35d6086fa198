/*
 * Detail view of a library item: the item, its points, library version, language and versions, and
 * an IsLicensed flag that the mapping profile leaves unset.
 */
using System.Collections.Generic;
using MeasurementService.Dto;

namespace WebAppGatewayApi.Measurement.Dto
{
    public class LibraryItemDetailsWebDto
    {
        public LibraryItemWebDto Item { get; set; }
        public IList<PointDto> Points { get; set; }

        public int LibraryVersion { get; set; }
        public string LibraryLanguage { get; set; }
        public LibraryVersionsDto Versions { get; set; }
        public bool IsLicensed { get; set; }
    }
}
