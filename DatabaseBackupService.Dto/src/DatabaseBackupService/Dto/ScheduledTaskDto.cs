/*
 * Plain data holder for a scheduled task, with run times kept as strings rather than parsed dates.
 */
namespace DatabaseBackupService.Dto
{
    public class ScheduledTaskDto
    {
        public string NextRunTime { get; set; }
        public string LastRunTime { get; set; }
        public bool Enabled { get; set; }
        public string Name { get; set; }
    }
}
