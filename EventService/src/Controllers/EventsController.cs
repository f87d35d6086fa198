using System.Threading.Tasks;
using System.Web.Http;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using EventService.Client;
using EventService.Services;

namespace EventService.Controllers
{
    /// <summary>
    /// The routes of IEventApi. Every sender calls with a cipher token (EventServiceModule), so a
    /// request with no token is refused; an invalid or reused one is refused by TokenVerifierMiddleware.
    /// </summary>
    [RoutePrefix("api/events"), AuthorizationUserRequired]
    public class EventsController : DorriNoApiController, IEventApi
    {
        private readonly EventDispatcher dispatcher;

        public EventsController(EventDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        [Route("subscribe/{serviceName}"), HttpPost]
        public Task Subscribe(string serviceName, string callbackUrl)
        {
            dispatcher.Subscribe(serviceName, callbackUrl);
            return Task.CompletedTask;
        }

        [Route(""), HttpPost]
        public Task PostEvent(EventDto eventDto)
        {
            dispatcher.Publish(eventDto);
            return Task.CompletedTask;
        }
    }
}
