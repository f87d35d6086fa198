/*
 * Sync states. Unknown is set to -1 and Failed to 4, which follows Processing at 3.
 */
namespace RalvoRix.Dto
{
    public enum SyncStatus
    {
        NotSynced = 0,
        Pending,
        Synced,
        Processing,
        Unknown = -1,
        Failed = 4,
    }
}
