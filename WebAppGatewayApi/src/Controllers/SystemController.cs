/*
 * Offers diagnostic endpoints that report liveness, assembly version and host address, trigger
 * test failures, force garbage collection and send a debug event through the event client.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using EventService.Client;
using DorriNo.Common.Web;

namespace WebAppGatewayApi.Controllers
{
	[RoutePrefix("api/system")]
	public class SystemController : DorriNoApiController
	{
		private readonly IEventClient eventClient;

		public SystemController(IEventClient eventClient)
		{
			this.eventClient = eventClient;
		}

		[HttpGet]
		[Route("ping")]
		[ResponseType(typeof(string))]
		public IHttpActionResult Ping()
		{
			return this.Ok("Pong");
		}
		 
		[HttpGet]
		[Route("version")]
		[ResponseType(typeof(string))]
		public IHttpActionResult Version()
		{
			return this.Ok(Assembly.GetExecutingAssembly()
				.GetName().Version.ToString());
		}

		[HttpGet]
		[Route("hostinfo")]
		[ResponseType(typeof(string))]
		public IHttpActionResult GetHostInfo()
		{
			string hostname = Dns.GetHostName();
			// The first resolved address may be IPv4 or IPv6; if none resolves, ip is null and the
			// brackets print empty.
			var ip = Dns.GetHostEntry(hostname).AddressList.FirstOrDefault();

			return this.Ok($"{Environment.MachineName} [{ip}]");
		}

		[HttpGet]
		[Route("error")]
		public void Error()
		{
			throw new Exception("Test error.");
		}

		[HttpGet]
		[Route("taskError")]
		public void TaskError()
		{
			// The task is not awaited, so the request completes normally and the exception stays
			// inside the faulted task.
			Task.Run(() =>
			{
				throw new Exception("Test error.");
			});
		}

		[HttpGet]
		[Route("badrequest")]
		public void BadRequestError()
		{
			throw BadRequestException("Bad request.");
		}

		[HttpGet]
		[Route("collect")]
		public void Collect()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// The second collection reclaims objects whose finalizers ran during the wait.
			GC.Collect();
		}

		[HttpGet]
		[Route("event")]
		public void Event()
		{
			eventClient.TenantEvent(EventType.Debug, "all", "data", GetUserName());
		}
	}
}
