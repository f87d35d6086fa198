/*
 * Describes an event by service name, EventType, item type, item data string and user name.
 */
namespace WebAppGatewayApi.Dto
{
    public class EventDto
    {
        public string ServiceName { get; set; }

        public EventType EventType { get; set; }

        public string ItemType { get; set; }

        public string ItemData { get; set; }

        public string UserName { get; set; }
    }
}
