/*
 * Defines the kinds of event and EventDto, the body that is posted to the event service and
 * delivered to callbacks. It carries the source service, the event kind, the item type and data,
 * the user and the tenant.
 */
namespace EventService.Client
{
    public enum EventType
    {
        Added,
        Updated,
        Removed,
        DeviceOnlineStatus,
        DeviceDeubLogs,
        Info,
        StateChange,
        Debug
    }

    public class EventDto
    {
        public string ServiceName { get; set; }

        public EventType EventType { get; set; }

        public string ItemType { get; set; }

        public string ItemData { get; set; }

        public string UserName { get; set; }

        public string TenantName { get; set; }
    }
}
