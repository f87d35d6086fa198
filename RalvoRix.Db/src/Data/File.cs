/*
 * Maps a path string to an integer key, without the shared base model.
 */
using DorriNo.Common;
using System.ComponentModel.DataAnnotations;

namespace RalvoRix.Db.Data
{
    public class File
    {
        [Key]
        public int Id { get; set; }

        public string Path { get; set; }
    }
}
