/*
 * Describes one firmware release with its version text, a unique ordering number, an optional
 * dependency and a required file name.
 */
using DorriNo.Common.Db;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalvoRix.Db.Data
{
    public class Firmware : BaseModel
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public string Version { get; set; }

        /// <summary>
        /// The unique OrderIndex lets no two rows share an Order, so saving a duplicate fails at
        /// the database.
        /// </summary>
        [Required]
        [Index("OrderIndex", IsUnique = true)]
        public int Order { get; set; }

        public string DependantVersion { get; set; }
        public int? DependantOrder { get; set; }

        [Required]
        public string FileName { get; set; }

        public string Notes { get; set; }
    }
}
