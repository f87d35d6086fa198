/*
 * Lets a client connection join or leave the event stream of the caller's current tenant under
 * api/events. The tenant always comes from the user context, never from the request, and the class
 * carries AuthorizationTenantRequired.
 */
using DorriNo.Common.Token;
using DorriNo.Common.Web.Authorization;
using System.Web.Http;
using WebAppGatewayApi.Services;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/events")]
    [AuthorizationTenantRequired]
    public class EventController : ApiController
    {
        private readonly IWebEventService webEventService;
        private readonly IUserContext userContext;
        public EventController(IWebEventService webEventService, IUserContext userContext)
        {
            this.webEventService = webEventService;
            this.userContext = userContext;
        }

        [HttpPost]
        [Route("subscribe")]
        public void Subscribe(string connectionId)
        {
            // connectionId is bound from the query string, since it is a simple type without
            // FromBody.
            webEventService.SubscribeTenant(connectionId, userContext.CurrentTenant);
        }

        [HttpPost]
        [Route("unsubscribe")]
        public void Unsubscribe(string connectionId)
        {
            webEventService.UnsubscribeTenant(connectionId, userContext.CurrentTenant);
        }
    }
}
