using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;
using Autofac;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using Owin;
using Swashbuckle.Application;
using Swashbuckle.Swagger.Annotations;
using Xunit;

namespace Owin.Tests
{
    /// <summary>Per request: the middlewares and the controller write into the same instance.</summary>
    public class RequestLog
    {
        public List<string> Steps { get; } = new List<string>();
    }

    public class OuterMiddleware : OwinMiddleware
    {
        private readonly RequestLog log;

        public OuterMiddleware(OwinMiddleware next, RequestLog log) : base(next)
        {
            this.log = log;
        }

        public string Name { get; set; }

        public override Task Invoke(IOwinContext context)
        {
            log.Steps.Add(Name);
            return Next.Invoke(context);
        }
    }

    public class InnerMiddleware : OuterMiddleware
    {
        public InnerMiddleware(OwinMiddleware next, RequestLog log) : base(next, log) { }
    }

    [RoutePrefix("api/echo")]
    public class EchoController : ApiController
    {
        private readonly RequestLog log;

        public EchoController(RequestLog log)
        {
            this.log = log;
        }

        /// <summary>Echoes the id.</summary>
        [Route("{id:int}")]
        [HttpGet]
        [SwaggerResponse(HttpStatusCode.NotFound)]
        public IHttpActionResult Get(int id)
        {
            return Ok(new { id, log.Steps, PathBase = Request.GetOwinContext().Request.PathBase.Value });
        }
    }

    /// <summary>One host built the way the services build theirs, mounted under /Svc as the standalone app does.</summary>
    public class HostFixture : IDisposable
    {
        private readonly IDisposable host;

        public HostFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            BaseUrl = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            host = WebApp.Start(new StartOptions(BaseUrl), app =>
            {
                app.UseCors(CorsOptions.AllowAll);
                app.Map("/Svc", map =>
                {
                    var config = new HttpConfiguration();
                    config.MapHttpAttributeRoutes();
                    config.EnableSwagger(c => c.SingleApiVersion("v1", "Echo API").Description("Test service."));

                    var builder = new ContainerBuilder();
                    builder.RegisterType<RequestLog>().InstancePerRequest();
                    // Registered outer first: the pipeline must follow registration order, not names.
                    builder.RegisterType<OuterMiddleware>().WithProperty("Name", "outer").InstancePerRequest();
                    builder.RegisterType<InnerMiddleware>().WithProperty("Name", "inner").InstancePerRequest();
                    builder.RegisterApiControllers(Assembly.GetExecutingAssembly());
                    var container = builder.Build();

                    config.DependencyResolver = new AutofacWebApiDependencyResolver(container);
                    map.UseAutofacMiddleware(container);
                    map.UseAutofacWebApi(config);
                    map.UseWebApi(config);
                });
            });
        }

        public string BaseUrl { get; }
        public HttpClient Client { get; } = new HttpClient();

        public void Dispose()
        {
            host.Dispose();
        }
    }

    public class PipelineTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture fixture;

        public PipelineTests(HostFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task Controller_under_map_runs_after_middlewares_in_registration_order_sharing_the_request_scope()
        {
            for (var i = 0; i < 2; i++)
            {
                var response = await fixture.Client.GetAsync(fixture.BaseUrl + "/Svc/api/echo/7");
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                var body = JObject.Parse(await response.Content.ReadAsStringAsync());
                Assert.Equal(7, (int)body["id"]);
                Assert.Equal("/Svc", (string)body["PathBase"]);
                // A fresh log per request, filled by both middlewares in order.
                Assert.Equal(new[] { "outer", "inner" }, body["Steps"].ToObject<string[]>());
            }

            var outsideMap = await fixture.Client.GetAsync(fixture.BaseUrl + "/api/echo/7");
            Assert.Equal(HttpStatusCode.NotFound, outsideMap.StatusCode);
        }

        [Fact]
        public async Task Cors_preflight_is_answered()
        {
            var request = new HttpRequestMessage(HttpMethod.Options, fixture.BaseUrl + "/Svc/api/echo/7");
            request.Headers.Add("Origin", "http://example.test");
            request.Headers.Add("Access-Control-Request-Method", "PUT");
            request.Headers.Add("Access-Control-Request-Headers", "authorization");

            var response = await fixture.Client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("http://example.test", string.Join(",", response.Headers.GetValues("Access-Control-Allow-Origin")));
            Assert.Equal("PUT", string.Join(",", response.Headers.GetValues("Access-Control-Allow-Methods")));
            Assert.Equal("authorization", string.Join(",", response.Headers.GetValues("Access-Control-Allow-Headers")));
        }

        [Fact]
        public async Task Api_description_lists_the_routes_under_the_map_path()
        {
            var body = JObject.Parse(await fixture.Client.GetStringAsync(fixture.BaseUrl + "/Svc/swagger/docs/v1"));

            Assert.Equal("/Svc", (string)body["basePath"]);
            var get = body["paths"]["/api/echo/{id}"]["get"];
            Assert.Equal("path", (string)get["parameters"][0]["in"]);
            Assert.NotNull(get["responses"]["404"]);
        }
    }
}
