using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public enum SubstanceDataType
    {
        Ghs,
        Custom
    }

    /// <summary>
    /// Fields shared by library create, read and extended-info forms.
    /// </summary>
    public class LibraryBaseDto
    {
        /// <summary>
        /// Requried, used if no language specified on item(es)
        /// </summary>
        public string DefaultLanguage { get; set; }

        /// <summary>
        /// Datatypes available for items in this library 
        /// (used to determine which tabs to show in the library item detail page)
        /// </summary>
        public List<SubstanceDataType> DataTypes { get; set; }

        /// <summary>
        /// Title and Description have no Required check here.
        /// </summary>
        public string Title { get; set; }
        public string Description { get; set; }
        public string Language { get; set; }
    }

    public class LibraryDto : LibraryBaseDto
    {
        public string Id { get; set; }
        /// <summary>
        /// The requested version of the library
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// Version is the one requested, while Versions describes the library's other versions.
        /// </summary>
        public LibraryVersionsDto Versions { get; set; }
    }

    /// <summary>
    /// ItemCount and Languages are added to the base library fields for list views.
    /// </summary>
    public class LibraryWithExtendedInfoDto : LibraryDto
    {
        public int ItemCount { get; set; }
        /// <summary>
        /// Extracted from all items in library
        /// </summary>
        public IList<string> Languages { get; set; }
    }
}
