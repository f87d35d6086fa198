/*
 * A named string value bound to one tenant and level, carrying separate read and write SQL
 * connection strings; its own Id is an int while TenantId is a string.
 */
namespace TenantService.Dto
{
    public class LevelPropertyDto
    {
        public int Id { get; set; }
        public string SqlConnectionRead { get; set; }
        public string SqlConnectionWrite { get; set; }
        public string TenantId { get; set; }
        /// <summary>
        /// When never set this is 0, which is TenantLevel.Exit, not Unknown.
        /// </summary>
        public TenantLevel Level { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
