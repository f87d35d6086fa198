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
using AuthorizationService.Dto;
using Common.Tests;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Client;
using DorriNo.Common.Token;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Authorization;
using DorriNo.Common.Web.Owin.Middleware;
using DorriNo.Common.Web.Owin.Middleware.Private;
using DorriNo.Common.Web.Registration;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using Owin;
using TenantService.Client;
using TenantService.Dto;
using Xunit;

namespace StandIns.Tests
{
    [RoutePrefix("api/test")]
    public class TestController : DorriNoApiController
    {
        private readonly IUserContext userContext;

        public TestController(IUserContext userContext)
        {
            this.userContext = userContext;
        }

        [Route("user"), HttpGet, AuthorizationTenantRequired]
        public IHttpActionResult GetUser() => Ok(new { UserName = GetUserName(), userContext.Tenant });
    }

    /// <summary>
    /// Both stand-ins on free ports, and a service pipeline built as 026 and 017 build theirs (as in
    /// tests/Web.Tests) that verifies tokens and reads tenants at them.
    /// </summary>
    public class StandInsFixture : IDisposable
    {
        public readonly string AuthorizationUrl = $"http://localhost:{LocalServer.FreePort()}/";
        public readonly string TenantUrl = $"http://localhost:{LocalServer.FreePort()}/";
        public readonly string ServiceUrl = $"http://localhost:{LocalServer.FreePort()}";
        private readonly IDisposable authorization, tenant, service;

        public StandInsFixture()
        {
            authorization = AuthorizationService.Program.Start(AuthorizationUrl);
            tenant = TenantService.Program.Start(TenantUrl);
            service = WebApp.Start(new StartOptions(ServiceUrl), app =>
            {
                var config = new HttpConfiguration();
                config.Services.Replace(typeof(IHttpControllerTypeResolver), new HttpControllerTypeResolver(Assembly.GetExecutingAssembly()));
                config.MapHttpAttributeRoutes(new DirectRouteProvider(Assembly.GetExecutingAssembly()));

                var builder = new ContainerBuilder();
                builder.RegisterAllAttributedTypes(new[] { Assembly.GetExecutingAssembly(), Assembly.Load("DorriNo.Common"), Assembly.Load("DorriNo.Common.Web") });
                builder.RegisterType<GlobalExceptionMiddleware>().InstancePerRequest();
                builder.RegisterType<TokenVerifierMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
                builder.RegisterType<SelectTenantDatabaseMiddleware>().WithProperty("PathMatch", "^/api/").InstancePerRequest();
                builder.RegisterApiControllers(Assembly.GetExecutingAssembly());
                builder.RegisterModule(new AuthorizationServiceModule { ServiceUrl = AuthorizationUrl, MediaType = "application/json" });
                builder.RegisterModule(new TenantServiceModule { ServiceUrl = TenantUrl, MediaType = "application/json" });
                builder.RegisterType<DictionaryCache>().AsSelf().AsImplementedInterfaces().SingleInstance();
                builder.RegisterType<CipherTokenVerifier>().AsImplementedInterfaces();
                var container = builder.Build();
                config.DependencyResolver = new AutofacWebApiDependencyResolver(container);
                app.UseAutofacMiddleware(container);
                app.UseAutofacWebApi(config);
                app.UseWebApi(config);
            });
        }

        /// <summary>A client of the project's own, sending a cipher token when asked.</summary>
        public T Client<T>(string url, bool cipher = false) => RestHttpClient.GetClient<T>(url, "application/json", cipher);

        public async Task<(HttpStatusCode Status, JToken Body)> GetUser(string token)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "Bearer " + token);
                var response = await client.GetAsync(ServiceUrl + "/api/test/user");
                return (response.StatusCode, JToken.Parse(await response.Content.ReadAsStringAsync()));
            }
        }

        public void Dispose()
        {
            service.Dispose();
            tenant.Dispose();
            authorization.Dispose();
        }
    }

    public class StandInsTests : IClassFixture<StandInsFixture>
    {
        private readonly StandInsFixture fixture;

        public StandInsTests(StandInsFixture fixture)
        {
            this.fixture = fixture;
        }

        private IAuthenticationApi Authentication => fixture.Client<IAuthenticationApi>(fixture.AuthorizationUrl);

        [Fact]
        public async Task Token_from_authenticate_passes_the_token_verifier_until_logout()
        {
            await Assert.ThrowsAsync<HttpResponseException>(() => Authentication.Authenticate("admin", "wrong"));
            var auth = await Authentication.Authenticate("admin", "admin");

            var signedIn = await fixture.GetUser(auth.Token);
            await Authentication.Invalidate(auth.Token);
            var signedOut = await fixture.GetUser(auth.Token);

            Assert.Equal(HttpStatusCode.OK, signedIn.Status);
            Assert.Equal("admin", (string)signedIn.Body["UserName"]);
            Assert.Equal(HttpStatusCode.Unauthorized, signedOut.Status);
            Assert.Equal("Invalid bearer token.", (string)signedOut.Body["Message"]);
        }

        [Fact]
        public async Task Tenant_middleware_fills_the_user_context_from_the_tenant_stand_in()
        {
            var auth = await Authentication.Authenticate("user", "user");

            var (status, body) = await fixture.GetUser(auth.Token);

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("local", (string)body["Tenant"]["Id"]);
            Assert.Equal(TenantLevel.Full, body["Tenant"]["Level"].ToObject<TenantLevel>());
            Assert.Equal("Host=localhost;Database=dorrino;Username=postgres;Password=postgres", (string)body["Tenant"]["SqlConnectionWrite"]);
        }

        [Fact]
        public async Task Indicator_user_is_added_with_its_role_by_a_cipher_caller_and_signs_in()
        {
            var roles = await fixture.Client<IRoleApi>(fixture.AuthorizationUrl).GetRoles("local");
            var users = fixture.Client<IUserApi>(fixture.AuthorizationUrl, cipher: true);
            await Assert.ThrowsAsync<HttpResponseException>(() => fixture.Client<IUserApi>(fixture.AuthorizationUrl).AddUser(new UserDto { UserName = "IND-2" }, "x"));

            var user = await users.AddUser(new UserDto { UserName = "IND-1", Type = UserType.Indicator }, "indicator-password");
            await users.AddRoles(user.Id, roles.Where(r => r.Name == "Indicator" || r.Name == "User").Select(r => r.Id));
            var auth = await Authentication.Authenticate("IND-1", "indicator-password");

            Assert.Equal(UserType.Indicator, auth.User.Type);
            Assert.Equal(new[] { "local" }, auth.Tenants);
            Assert.Equal(new[] { "User", "Indicator" }, auth.User.Roles.Select(r => r.Name));
        }

        [Fact]
        public async Task Tenant_is_unpaid_and_buying_is_refused()
        {
            var balance = await fixture.Client<ITenantApi>(fixture.TenantUrl).GetTenantBalance("local");
            var refused = await Assert.ThrowsAsync<HttpResponseException>(() =>
                fixture.Client<ILicenseApi>(fixture.TenantUrl).BuyLicensedItems(new LicensedItemsDto { LibraryId = "L1", LicensedItemIds = new[] { "item" } }));

            Assert.Equal(0, balance.Balance);
            Assert.Equal(HttpStatusCode.PaymentRequired, refused.Response.StatusCode);
            Assert.False(await fixture.Client<ILicenseApi>(fixture.TenantUrl).IsLicensed("L1", "item"));
        }
    }
}
