using System.ComponentModel.DataAnnotations.Schema;
using RalvoRix.Db.Data;

namespace RalvoRix.Db.Models
{
    /// <summary>
    /// Includes the IndicatorCount of indicators in the library
    /// <see cref="Services.Common.Models.IndicatorLibraryWithIndicatorCount"/>
    /// </summary>
    [NotMapped]
    public class IndicatorLibraryWithIndicatorCount : IndicatorLibrary
    {
        /// <summary>
        /// Total number of indicators in the library
        /// </summary>
        public int IndicatorCount { get; set; }
    }
}
