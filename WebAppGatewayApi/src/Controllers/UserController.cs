/*
 * Serves the user endpoints of the web gateway by forwarding each request to the authentication,
 * user, role, tenant and confirmation-token clients, and sends mail built from resource templates.
 * Login runs Authenticate, stores the token and the chosen tenant in the shared user context, and
 * then calls GetTenantData, which reads that tenant back from the context. New users and password
 * change requests both go through SendActivationLink, which creates a confirmation token carrying
 * the user name; SetPasswordWithConfirmationToken later reads that name from the token's Data.
 * FormatIP supplies the client address for log lines.
 */
using AuthorizationService.Client;
using AuthorizationService.Dto;
using DorriNo.Common.Logging;
using DorriNo.Common.Token;
using DorriNo.Common.Web;
using DorriNo.Common.Web.Audit;
using DorriNo.Common.Web.Authorization;
using ConfigurationService.Client;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using TenantService.Client;
using TenantService.Dto;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Services;
using WebAppGatewayApi.Services.Private;
using UserDto = AuthorizationService.Dto.UserDto;

namespace WebAppGatewayApi.Controllers
{
    [RoutePrefix("api/user")]
    public class UserController : DorriNoApiController
    {
        private readonly IUserContext _userContext;
        private readonly IAuthenticationApi _authenticationApi;
        /// <summary>
        /// Factory for the user client; PasswordChangeRequest asks for it with true, and every
        /// other method here asks with false.
        /// </summary>
        private readonly Func<bool, IUserApi> _userApi;
        private readonly ITenantApi _tenantApi;
        private readonly IRoleApi _roleApi;
        private readonly IConfirmationTokenApi _confirmationTokenApi;
        private readonly ISendMailService _sendMailService;
        private readonly IResourceService _resourceService;
        private readonly ICustomLogoService _customLogoService;
        private readonly ILog _log;
        private readonly AppPropertiesBase _appProperties;

        public UserController(IUserContext userContext, IAuthenticationApi authenticationApi, Func<bool, IUserApi> userApi,
            ITenantApi tenantApi, IRoleApi roleApi, IConfirmationTokenApi confirmationTokenApi,
            ISendMailService sendMailService, IResourceService resourceService,
            ICustomLogoService customLogoService, ILog log, AppPropertiesBase appProperties)
        {
            _userContext = userContext;
            _authenticationApi = authenticationApi;
            _userApi = userApi;
            _tenantApi = tenantApi;
            _roleApi = roleApi;
            _confirmationTokenApi = confirmationTokenApi;
            _sendMailService = sendMailService;
            _resourceService = resourceService;
            _customLogoService = customLogoService;
            _log = log;
            _appProperties = appProperties;
        }

        /// <summary>
        /// Maps an HttpResponseException from the authentication client to an Unauthorized response
        /// and logs the outcome with the caller's address; any other exception passes through
        /// unchanged.
        /// </summary>
        [HttpPost, Route("authenticate")]
        public async Task<AuthenticationDto> Authenticate(CredentialsDto credentials)
        {
            AuthenticationDto auth;
            try
            {
                auth = await _authenticationApi.Authenticate(credentials.User, credentials.Password);
            }
            catch (HttpResponseException)
            {
                _log.Info($"Authentication failed for {credentials.User} {FormatIP()}");
                throw UnauthorizedException("Unauthorized.");
            }

            _log.Info($"Authentication OK for {credentials.User} {FormatIP()}");
            return auth;
        }

        private string FormatIP()
        {
            var context = HttpContext.Current;
            // HttpContext.Current is null when the app is not hosted in ASP.NET, so the log line
            // shows "self-hosted" instead of an address.
            if (context == null) return "self-hosted";
            return $"IP: {context.Request.UserHostAddress}";
        }

        [HttpPost, Route("login")]
        public async Task<LoginDto> Login(CredentialsDto credentials)
        {
            //Use same authentication function as the authenticate endpoint, for synchronization with Cypher
            AuthenticationDto auth;
            try
            {
                auth = await Authenticate(credentials);
            }
            catch (HttpResponseException)
            {
                _log.Info($"Login failed for {credentials.User} {FormatIP()}");
                throw UnauthorizedException("Unauthorized.");
            }

            // Stored in the shared user context, from which Logout, GetUserTenant, AddUser,
            // UpdateUser and RemoveUser read the token.
            _userContext.Token = auth.Token;

            // A user with valid credentials but no tenants still cannot log in.
            if (!auth.Tenants.Any())
            {
                _log.Info($"Login failed. No tenants available for {credentials.User} {FormatIP()}");
                throw UnauthorizedException("Unauthorized.");
            }

            //Get all tenant infos
            List<TenantInfoDto> tenantInfos = null;
            // A first entry of "*" means every tenant, so all tenant infos are fetched in one
            // call; otherwise each listed id is fetched in turn, one request after another,
            // keeping the order of auth.Tenants.
            if (auth.Tenants.First() == "*")
            {
                tenantInfos = (await _tenantApi.GetTenantInfos()).ToList();
            }
            else
            {
                var tenantInfoList = new List<TenantInfoDto>();
                foreach (var tenantId in auth.Tenants)
                {
                    var tenantInfoTemp = await _tenantApi.GetTenantInfo(tenantId);
                    tenantInfoList.Add(tenantInfoTemp);
                }

                tenantInfos = tenantInfoList;
            }

            TenantInfoDto selectedTenant = null;
            //Select the first tenant
            selectedTenant = tenantInfos.First();

            auth.User.CurrentTenant = selectedTenant.Id;

            // Not awaited, so login goes on without waiting for the authentication service to
            // record the active tenant.
            _authenticationApi.SetActiveTenant(auth.Token, selectedTenant.Id).LogOnFaulted("Login");
            // GetTenantData below reads CurrentTenant from the context, so this assignment has to
            // happen before it is called.
            _userContext.CurrentTenant = selectedTenant.Id;
            
            _log.Info($"Login by {credentials.User} at {selectedTenant.Id} {FormatIP()}");
            return new LoginDto
            {
                AuthenticationInfo = auth,
                AvailableTenants = tenantInfos,
                CurrentTenant = selectedTenant,
                Tenant = await GetTenantData(),
            };
        }


        /// <summary>
        /// Yields a relative path of the form api/content/ followed by the logo file name when a
        /// custom logo exists, otherwise null.
        /// </summary>
        private async Task<string> GetCustomLogoPath() => await _customLogoService.HasCustomLogo()
            ? $"api/content/{_customLogoService.CustomLogoFileName}"
            : null;

        [HttpGet, Route("logout")]
        public Task Logout()
        {
            // Invalidates the token held in the user context rather than one taken from the
            // request.
            _authenticationApi.Invalidate(_userContext.Token);
            return Task.CompletedTask;
        }

        [HttpPut, Route("{user}/activate/{tenant}")]
        public async Task ActivateTenant(string user, string tenant)
        {
            // Uses the bearer token from the request header; the user route value only appears in
            // the log line.
            await _authenticationApi.SetActiveTenant(TokenRetreiver.GetBearerToken(Request), tenant);
            _log.Info($"Switched tenant to {tenant} for user {user} {FormatIP()}");
        }

        [HttpGet, Route("token/{token}/verify")]
        public async Task<bool> VerifyToken(string token)
        {
            // Both a null user and any exception during verification report the token as invalid
            // instead of failing the request.
            try
            {
                var user = await _authenticationApi.Verify(token);
                return user != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hidden from the API description; answers with an object whose unlock field holds the
        /// flag.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true), HttpGet, Route("adminunlock")]
        public async Task<object> GetAdminUnlockActive()
        {
            var active = await _authenticationApi.IsAdminUnlockActive();
            return new {unlock = active};
        }


        [HttpGet, Route("tenant/{tenant}")]
        public async Task<IEnumerable<UserDto>> GetUsers(string tenant)
        {
            return await _userApi(false).GetUsers(tenant);
        }

        [HttpGet, Route("{userId}")]
        public async Task<UserDto> GetUser(int userId)
        {
            return await _userApi(false).GetUser(userId);
        }

        [HttpGet, Route("{userName}/check")]
        public async Task<UserCheckDto> GetUser(string userName)
        {
            return new UserCheckDto {Exist = await _userApi(false).CheckUser(userName)};
        }

        [HttpGet, Route("tenant")]
        public async Task<TenantIdDto> GetUserTenant()
        {
            return await _authenticationApi.GetActiveTenant(_userContext.Token);
        }

        [HttpPost, Route("")]
        public async Task<UserDto> AddUser(UserDto user, bool admin = false, string language = "en_gb")
        {
            var context = await _authenticationApi.GetActiveTenant(_userContext.Token);

            var roles = await _roleApi.GetRoles(context.TenantId);

            // Collects the ids of the tenant's "User" role, plus "Admin" when admin is true; roles
            // with any other name are ignored.
            var ids = roles.Where(r => r.Name == "User" || (admin && r.Name == "Admin")).Select(r => r.Id);

            //Setting null fields to empty string
            user.FirstName ??= string.Empty;
            user.MiddleName ??= string.Empty;
            user.LastName ??= string.Empty;
            user.Organization ??= string.Empty;
            user.Title ??= string.Empty;
            
            // The user is created with a random password; the returned user carries the Id that
            // AddRoles needs, and the real password is set later through the emailed link.
            user = await _userApi(false).AddUser(user, RandomPassword());
            
            await _userApi(false).AddRoles(user.Id, ids);
            
            // new MailAddress throws if the stored email is null or malformed, and at that point
            // the user and roles already exist.
            await SendActivationLink(user.UserName, new MailAddress(user.Email), "Welcome to dorrino",
                "Welcome.html", language);
            
            return await Task.FromResult(user);
        }

        [HttpPost, Route("{user}/passwordchange")]
        public async Task PasswordChangeRequest(string user, string email = null, string language = "en_gb")
        {
            // Looks the user up by name, using the client the factory returns for true.
            var adminapi = _userApi(true);
            var registeredEmail = (await adminapi.GetUser(user)).Email;

            //Optional email address, must match the one registered for the user
            if (!string.IsNullOrWhiteSpace(email) &&
                !string.Equals(email.Trim(), registeredEmail?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                _log.Info($"Password change request for {user} with non-matching email {FormatIP()}");
                // Returns without error and without sending mail, so the caller cannot tell a
                // mismatching email from success.
                return;
            }

            await SendActivationLink(user, new MailAddress(registeredEmail), "DorriNo password reset", "ChangePassword.html",
                language);
        }

        [HttpPut, Route("{userId}")]
        public async Task UpdateUser(int userId, UserDto user, bool admin = false)
        {
            var context = await _authenticationApi.GetActiveTenant(_userContext.Token);

            var roles = await _roleApi.GetRoles(context.TenantId);

            //Find who gets admin rights, demoted users get user rights added back if not available
            if (admin && !user.IsAdmin(context.TenantId))
            {
                // Promotion adds the tenant's Admin role ids; IsAdmin is evaluated on the roles
                // carried in the submitted user, not on a fresh lookup.
                var ids = roles.Where(r => r.Name == "Admin").Select(r => r.Id);
                await _userApi(false).AddRoles(userId, ids);
            }
            else if (!admin && user.IsAdmin(context.TenantId))
            {
                // Demotion removes by UserRoleId, the id of each user-role assignment, and only
                // for Admin roles whose Context is the active tenant, so roles in other tenants
                // stay.
                var ids = user.Roles.Where(r => r.Name == "Admin" && r.Context == context.TenantId).Select(r => r.UserRoleId);
                await _userApi(false).RemoveRoles(userId, ids);
            }

            // The user details are updated in every case, after any role change.
            await _userApi(false).UpdateUser(userId, user);
        }

        [HttpDelete, Route("{userId}")]
        public async Task RemoveUser(int userId, bool admin = false)
        {
            // We should always delete roles when deleting a user.
            //
            // Assume user has multiple roles in tenants A and B.
            // If we try to delete this user in tenant A (by assigning state Deleted)
            // we will get an exception saying we cannot delete this user because he has roles in another tenant.
            //
            // But if we remove the roles in tenant A before deleting that user,
            // we can successfully delete that user (but he will still have roles in tenant B)

            var tenantTask = _authenticationApi.GetActiveTenant(_userContext.Token);
            // Tenant and user are fetched concurrently; awaiting the finished tasks afterwards
            // only reads their results.
            var userTask = _userApi(false).GetUser(userId);
            await Task.WhenAll(tenantTask, userTask);

            var tenant = await tenantTask;
            var user = await userTask;

            // Only roles whose Context is the active tenant are removed, while the user record is
            // not touched here and keeps its roles in other tenants.
            var ids = user.Roles.Where(r => r.Context == tenant.TenantId).Select(r => r.UserRoleId);
            await _userApi(false).RemoveRoles(userId, ids);
        }

        [HttpPost, Route("setPassword")]
        public Task SetPassword(ChangeCredentialsDto dto)
        {
            // Requires the old password, unlike the token-based variant below.
            return _userApi(false).UpdatePassword(dto.User, dto.OldPassword, dto.NewPassword);
        }

        [HttpPost, Route("setPasswordWithToken")]
        [Audit(null)]
        public async Task SetPasswordWithConfirmationToken(ChangeCredentialsWithTokenDto dto)
        {
            var token = await GetConfirmationtoken(dto.Token);
            // Data holds the user name that GetActivationLink stored, so the password is changed
            // for that user.
            await _userApi(false).UpdatePasswordWithConfirmationToken(token.Data, dto.Token, dto.NewPassword);
        }

        [HttpGet, Route("confirmationtoken/{token}")]
        public async Task<ConfirmationTokenDto> GetConfirmationtoken(string token)
        {
            return await _confirmationTokenApi.GetToken(token);
        }

        [AuthorizationTenantRequired,
         HttpGet, Route("tenantData")]
        public async Task<WebTenantDto> GetTenantData()
        {
            // Login sets this before calling; as a separate endpoint it relies on the tenant
            // already being in the context.
            var tenant = _userContext.CurrentTenant;

            //Start query
            var balance = await _tenantApi.GetTenantBalance(tenant);

            //Finish query
            var finalBalance = balance.Balance;
            var customLogo = await GetCustomLogoPath();

            return new WebTenantDto()
            {
                Balance = finalBalance,
                CustomLogoPath = customLogo,
            };
        }

        private static string RandomPassword()
        {
            // Format "N" gives 32 hex digits without hyphens and the first 16 are kept, so every
            // password is a 16-character lowercase hex string.
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        private async Task<string> GetActivationLink(string userName)
        {
            // The token expires 14 days after creation in UTC and carries the user name in Data,
            // which SetPasswordWithConfirmationToken reads back.
            var token = new ConfirmationTokenDto
            {
                Type = ConfirmationTokenTypes.UserPassword,
                Data = userName,
                Expires = DateTime.UtcNow + TimeSpan.FromDays(14)
            };
            // The stored token comes back with its Value, which becomes the last path segment of
            // the link.
            token = await _confirmationTokenApi.AddToken(token);

            var appUrl = _appProperties.GetProperty(AppProperties.WebUrl).StringValue();

            // The link is the configured web URL followed by /changePassword/ and the token value;
            // a trailing slash in the property would produce a double slash.
            return $"{appUrl}/changePassword/{token.Value}";
        }

        private async Task SendActivationLink(string userName, MailAddress recipient, string subject, string template,
            string language)
        {
            // The template is read by file name and language, then every occurrence of "$user" and
            // "$activationLink" is replaced.
            var content = _resourceService.ReadResourceStream(template, language);
            content = content.Replace("$user", userName);
            content = content.Replace("$activationLink", await GetActivationLink(userName));

            // Attaches logo.png under the name logo alongside the rendered body.
            _sendMailService.Send(new Email(recipient, subject, content,
                new[] {_sendMailService.CreateAttachment("logo.png", "logo")}));
        }
    }
}
