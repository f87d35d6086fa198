using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// Language-independent data of a library; DataTypes is stored in the column "DataTypes".
    /// </summary>
    public class LibraryData
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string DefaultLanguage { get; set; }

        public PersistableSubstanceDataTypeCollection DataTypes { get; set; }

        public LibraryType Type { get; set; }
    }
}
