/*
 * Maps a factory calibration record with a database-generated integer key, a required and indexed
 * indicator id of up to 128 characters, and a required long Created value.
 */
using DorriNo.Common;
using DorriNo.Common.Db;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalvoRix.Db.Data
{
    public sealed class FactoryCalibration
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Column(TypeName = "NVARCHAR")]
        [StringLength(128)]
        [Index]
        [Required]
        public string IndicatorId { get; set; }

        [Required]
        public long Created { get; set; }
    }
}
