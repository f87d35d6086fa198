/*
 * Full tenant record: id, name, level, credit count, and separate read and write SQL connection
 * strings.
 */
namespace TenantService.Dto
{
    public class TenantDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string SqlConnectionRead { get; set; }
        public string SqlConnectionWrite { get; set; }
        /// <summary>
        /// When never set this is 0, which is TenantLevel.Exit, not Unknown.
        /// </summary>
        public TenantLevel Level { get; set; }
        public int Credits { get; set; }
    }
}
