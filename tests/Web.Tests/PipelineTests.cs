using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Autofac;
using Autofac.Integration.Owin;
using Autofac.Integration.WebApi;
using AuthorizationService.Client;
using Common.Tests;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Token;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using DorriNo.Common.Web.Registration;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using Owin;
using TenantService.Client;
using Xunit;

namespace Web.Tests
{
    [RoutePrefix("api/test")]
    public class TestController : DorriNoApiController
    {
        private readonly IUserContext userContext;

        public TestController(IUserContext userContext)
        {
            this.userContext = userContext;
        }

        /// <summary>
        /// The tenant attribute is what makes a tokenless request fail with 403, and Tenant.Name
        /// comes from the tenant service's answer, "Tenant One".
        /// </summary>
        [Route("user"), HttpGet, AuthorizationTenantRequired]
        public IHttpActionResult GetUser() => Ok(new { UserName = GetUserName(), Tenant = userContext.Tenant.Name });
    }

    /// <summary>A service's WebApiConfig, AutofacConfig.Register/Use and middlewares, as AuditLogService and MeasurementService write them.</summary>
    public static class ServiceConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Controller discovery and attribute routes are limited to this test assembly, so
            // controllers in other loaded assemblies are not routed.
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
            config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));
        }

        public static void Register(IAppBuilder app, string servicesUrl, HttpConfiguration httpConfiguration, Action<ContainerBuilder> overrides)
        {
            var builder = new ContainerBuilder();
            // Registered first; because Autofac uses the latest registration of a service, later
            // registrations, and the overrides last of all, can replace these.
            builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") });
            // Per request, so each request gets fresh middleware instances from its own lifetime
            // scope.
            builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();
            // Map strips /Svc from the path the branch sees, so /Svc/api/test/user still matches
            // ^/api/.
            builder.RegisterType<TimerMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterType<SelectTenantDatabaseMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterType<AuditMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
            builder.RegisterApiControllers(Assembly.GetExecutingAssembly());
            builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = servicesUrl, MediaType = "application/json" });
            builder.RegisterModule(new TenantServiceModule { ServiceUrl = servicesUrl, MediaType = "application/json" });
            // Run after all the standard registrations so that the types they register win.
            overrides(builder);

            var container = builder.Build();
            httpConfiguration.DependencyResolver = new AutofacWebApiDependencyResolver(container);
            // The Autofac middleware goes in before Web API, so the container's middlewares wrap
            // each request and share its request scope with the controllers.
            app.UseAutofacMiddleware(container);
            app.UseAutofacWebApi(httpConfiguration);
            app.UseWebApi(httpConfiguration);
        }
    }

    /// <summary>
    /// The service mounted under /Svc behind CORS, as the standalone app mounts its services (with its
    /// in-memory cache for cipher tokens); AuthorizationService and TenantService answer from a local listener.
    /// </summary>
    public class HostFixture : IDisposable
    {
        /// <summary>
        /// One listener plays both services: verify maps anna-token to tenant t1 and any other
        /// token to "unknown", and only t1 has a tenant record.
        /// </summary>
        private readonly LocalServer services = new LocalServer((request, response) =>
        {
            var path = request.Url.AbsolutePath;
            if (path.StartsWith("/api/authentication/verify/"))
            {
                var token = path.Substring("/api/authentication/verify/".Length);
                var tenant = token == "anna-token" ? "t1" : "unknown";
                LocalServer.WriteJson(response, 200, $"{{\"UserName\":\"anna\",\"CurrentTenant\":\"{tenant}\",\"Roles\":[]}}");
            }
            else if (path == "/api/tenants/t1")
            {
                LocalServer.WriteJson(response, 200, "{\"Id\":\"t1\",\"Name\":\"Tenant One\"}");
            }
            else
            {
                // Every other path, /api/tenants/unknown included, gets 404 with this message,
                // which the last test expects to see passed through.
                LocalServer.WriteJson(response, 404, "{\"Message\":\"No such tenant.\"}");
            }
        });

        private readonly IDisposable host;

        public HostFixture()
        {
            BaseUrl = $"http://localhost:{LocalServer.FreePort()}";
            host = WebApp.Start(new StartOptions(BaseUrl), app =>
            {
                // CORS sits outside the map, so it applies to every path the host serves.
                app.UseCors(CorsOptions.AllowAll);
                app.Map("/Svc", map =>
                {
                    var config = new HttpConfiguration();
                    ServiceConfig.Register(config);
                    ServiceConfig.Register(map, services.Url, config, builder =>
                    {
                        // One DictionaryCache for the whole host, registered as itself and its
                        // interfaces, together with the cipher token verifier.
                        builder.RegisterType<DictionaryCache>().AsSelf().AsImplementedInterfaces().SingleInstance();
                        builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
                    });
                });
            });
        }

        public string BaseUrl { get; }
        public HttpClient Client { get; } = new HttpClient();

        public async Task<(HttpResponseMessage Response, JToken Body)> Get(string path, string authorization = null, string auditEntry = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, BaseUrl + path);
            if (authorization != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", authorization);
            }
            if (auditEntry != null)
            {
                // The value goes out as given, even when it is not valid JSON, which the error
                // test relies on.
                request.Headers.Add("x-AuditLogEntry", auditEntry);
            }
            var response = await Client.SendAsync(request);
            // The body is always parsed as JSON, so every answer, error answers included, must
            // carry a JSON body.
            return (response, JToken.Parse(await response.Content.ReadAsStringAsync()));
        }

        public void Dispose()
        {
            host.Dispose();
            services.Dispose();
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
        public async Task Bearer_user_reaches_the_controller_under_the_map_path_with_tenant_timer_and_audit_entry()
        {
            // The audit entry is sent in and must come back on the response's x-AuditLogEntry
            // header.
            var (response, body) = await fixture.Get("/Svc/api/test/user", "Bearer anna-token", "{\"Operation\":\"Export\"}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("anna", (string)body["UserName"]);
            Assert.Equal("Tenant One", (string)body["Tenant"]);
            Assert.True(response.Headers.Contains(TimerMiddleware.TimerHeaderName));
            Assert.Equal("Export", (string)JObject.Parse(response.Headers.GetValues("x-AuditLogEntry").Single())["Operation"]);
        }

        [Fact]
        public async Task Request_without_token_is_refused_on_a_tenant_action()
        {
            // No Authorization header at all, on an action marked as needing a tenant.
            var (response, body) = await fixture.Get("/Svc/api/test/user");

            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Equal("You need to be logged in to perform this operation.", (string)body["Message"]);
        }

        [Fact]
        public async Task Exceptions_in_the_pipeline_become_the_global_error_answer()
        {
            // An unreadable audit header fails in AuditMiddleware.
            var (broken, brokenBody) = await fixture.Get("/Svc/api/test/user", "Bearer anna-token", "{not json");
            // The tenant service's refusal fails SelectTenantDatabaseMiddleware with its answer.
            var (noTenant, noTenantBody) = await fixture.Get("/Svc/api/test/user", "Bearer other-token");

            // A failure inside the middleware comes back as a generic 500, while the tenant
            // service's 404 is passed on with its own message.
            Assert.Equal(HttpStatusCode.InternalServerError, broken.StatusCode);
            Assert.Equal("An error has occurred.", (string)brokenBody["Message"]);
            Assert.Equal(HttpStatusCode.NotFound, noTenant.StatusCode);
            Assert.Equal("No such tenant.", (string)noTenantBody["Message"]);
        }
    }
}
