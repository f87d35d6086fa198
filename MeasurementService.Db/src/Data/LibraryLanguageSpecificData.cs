using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeasurementService.Db.Data
{
    /// <summary>
    /// Title and description of a library in one language; linked through LibraryLanguageDatas.
    /// </summary>
    public class LibraryLanguageSpecificData
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Language { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }
}
