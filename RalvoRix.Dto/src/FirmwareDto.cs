/*
 * A firmware release: its id, its version, the version it depends on, notes and creation time.
 * FirmwareWithFileDto extends it with the file itself.
 */
using System;

namespace RalvoRix.Dto
{
    public class FirmwareDto
    {
        public Int32 Id { get; set; }
        public String Version { get; set; }
        public String DependantVersion { get; set; }
        public String Notes { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
