/*
 * Pushes events either to one tenant or to every client. A connection id is subscribed to or
 * unsubscribed from a tenant's events.
 */
using System.Threading.Tasks;
using WebAppGatewayApi.Dto;

namespace WebAppGatewayApi.Services
{
    public interface IWebEventService
    {
        void TenantEvent( EventDto eventDto, string tenantName );
        void AllEvent( EventDto eventDto );
        Task SubscribeTenant( string connectionId, string tenantName );
        Task UnsubscribeTenant( string connectionId, string tenantName );
    }
}
