using System.Collections.Generic;

namespace MeasurementService.Dto
{
    /// <summary>
    /// Source of the items to add. The FromLibrary fields below only matter for Library.
    /// </summary>
    public enum LibraryItemSource
    {
        Measurements,
        Library,
        SpecStore
    }

    public class AddLibraryItemsDto
    {
        // From (query parameters)
        public LibraryItemSource LibraryItemSource { get; set; }

        // ObjectIds (request body list or query)
        public IList<string> ObjectIds { get; set; }

        // From library
        public string FromLibraryId { get; set; }
        /// <summary>
        /// Used together with FromLibraryId. Zero is the default when it is not supplied.
        /// </summary>
        public int FromLibraryVersion { get; set; }
        public string FromCategoryId { get; set; }
    }
}
