// Stand-in for the AuthorizationService: the routes of AuthorizationService.Client's IAuthenticationApi, IUserApi, IRoleApi and IConfirmationTokenApi that the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using AuthorizationService.Dto;
using DorriNo.Common.Authorization;

namespace AuthorizationService
{
    /// <summary>Lets in a signed-in user or a cipher-token caller; [AllowAnonymous] actions let in anyone.</summary>
    public class SignedInAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            lock (Store.Current)
            {
                return Store.Current.IsSignedIn(actionContext.Request);
            }
        }
    }

    public abstract class StoreController : ApiController
    {
        protected Store Store => Store.Current;

        protected HttpResponseException Fail(HttpStatusCode status, string message) => new HttpResponseException(Request.CreateErrorResponse(status, message));

        protected Account User(string userName) => Store.FindUser(userName) ?? throw Fail(HttpStatusCode.NotFound, $"No user {userName}.");

        protected Account User(int userId) => Store.Users.FirstOrDefault(u => u.Id == userId) ?? throw Fail(HttpStatusCode.NotFound, $"No user {userId}.");

        protected Session Session(string token) => Store.Sessions.TryGetValue(token, out var session) ? session : throw Fail(HttpStatusCode.Unauthorized, "Invalid token.");
    }

    /// <summary>Sign-in and token routes; callers verify tokens without one of their own.</summary>
    [RoutePrefix("api/authentication")]
    public class AuthenticationController : StoreController
    {
        [HttpGet, Route("authenticate/{user}")]
        public AuthenticationDto Authenticate(string user, string password)
        {
            lock (Store)
            {
                var account = Store.FindUser(user);
                if (account == null || password == null || !Passwords.ValidatePassword(password, account.PasswordHash))
                {
                    throw Fail(HttpStatusCode.Unauthorized, "Wrong user name or password.");
                }
                var tenants = Store.Tenants(account);
                var session = new Session { User = account, Tenant = tenants.FirstOrDefault(t => t != "*") };
                var token = Guid.NewGuid().ToString("N");
                Store.Sessions[token] = session;
                return new AuthenticationDto { Token = token, User = Store.ToDto(account, session.Tenant), Tenants = tenants };
            }
        }

        [HttpGet, Route("currentUser")]
        public UserDto GetCurrentUser()
        {
            lock (Store)
            {
                var session = Session(Request.Headers.Authorization?.Scheme == "Bearer" ? Request.Headers.Authorization.Parameter : "");
                return Store.ToDto(session.User, session.Tenant);
            }
        }

        [HttpGet, Route("adminunlock")]
        public bool IsAdminUnlockActive() => false;

        [HttpGet, Route("verify/{token}")]
        public UserDto Verify(string token)
        {
            lock (Store)
            {
                var session = Session(token);
                return Store.ToDto(session.User, session.Tenant);
            }
        }

        [HttpDelete, Route("tokens/{token}")]
        public void Invalidate(string token)
        {
            lock (Store)
            {
                Store.Sessions.Remove(token);
            }
        }

        [HttpPut, Route("tokens/{token}/{tenant}")]
        public void SetActiveTenant(string token, string tenant)
        {
            lock (Store)
            {
                var session = Session(token);
                var tenants = Store.Tenants(session.User);
                if (!tenants.Contains(tenant) && !tenants.Contains("*"))
                {
                    throw Fail(HttpStatusCode.Forbidden, $"The user has no role in tenant {tenant}.");
                }
                session.Tenant = tenant;
            }
        }

        [HttpGet, Route("tokens/{token}/tenant")]
        public TenantIdDto GetActiveTenant(string token)
        {
            lock (Store)
            {
                return new TenantIdDto { TenantId = Session(token).Tenant };
            }
        }
    }

    [RoutePrefix("api/users"), SignedIn]
    public class UsersController : StoreController
    {
        [HttpGet, Route("")]
        public IEnumerable<UserDto> GetUsers(string rolecontext = null, UserType usertype = UserType.User, string rolename = null)
        {
            lock (Store)
            {
                return Store.Users.Where(u => u.Type == usertype).Select(u => Store.ToDto(u))
                    .Where(u => u.Roles.Any(r => (rolecontext == null || r.Context == rolecontext) && (rolename == null || r.Name == rolename)) || rolecontext == null && rolename == null)
                    .ToArray();
            }
        }

        [HttpGet, Route("{userId:int}")]
        public UserDto GetUser(int userId)
        {
            lock (Store)
            {
                return Store.ToDto(User(userId));
            }
        }

        [HttpGet, Route("{userName}")]
        public UserDto GetUser(string userName)
        {
            lock (Store)
            {
                return Store.ToDto(User(userName));
            }
        }

        [HttpGet, Route("{userName}/check")]
        public bool CheckUser(string userName)
        {
            lock (Store)
            {
                return Store.FindUser(userName) != null;
            }
        }

        [HttpPost, Route("")]
        public UserDto AddUser([FromBody] UserDto user, string password)
        {
            lock (Store)
            {
                if (string.IsNullOrWhiteSpace(user?.UserName) || string.IsNullOrEmpty(password))
                {
                    throw Fail(HttpStatusCode.BadRequest, "A user name and a password are needed.");
                }
                if (Store.FindUser(user.UserName) != null)
                {
                    throw Fail(HttpStatusCode.Conflict, $"The user {user.UserName} exists.");
                }
                var account = new Account
                {
                    Id = Store.Users.Select(u => u.Id).DefaultIfEmpty().Max() + 1, UserName = user.UserName, Email = user.Email, FirstName = user.FirstName,
                    MiddleName = user.MiddleName, LastName = user.LastName, Organization = user.Organization, Title = user.Title, Type = user.Type,
                    PasswordHash = Passwords.CreateHash(password)
                };
                Store.Users.Add(account);
                return Store.ToDto(account);
            }
        }

        [HttpPut, Route("{userId:int}")]
        public void UpdateUser(int userId, [FromBody] UserDto user)
        {
            lock (Store)
            {
                var account = User(userId);
                account.Email = user.Email;
                account.FirstName = user.FirstName;
                account.MiddleName = user.MiddleName;
                account.LastName = user.LastName;
                account.Organization = user.Organization;
                account.Title = user.Title;
            }
        }

        [HttpPut, Route("{user}/password")]
        public void UpdatePassword(string user, string oldPassword, string newPassword)
        {
            lock (Store)
            {
                var account = User(user);
                if (oldPassword == null || !Passwords.ValidatePassword(oldPassword, account.PasswordHash) || string.IsNullOrEmpty(newPassword))
                {
                    throw Fail(HttpStatusCode.Forbidden, "Wrong password.");
                }
                account.PasswordHash = Passwords.CreateHash(newPassword);
            }
        }

        /// <summary>Anonymous: the confirmation token is the proof.</summary>
        [HttpPut, Route("{user}/password/{confirmationToken}"), AllowAnonymous]
        public void UpdatePasswordWithConfirmationToken(string user, string confirmationToken, string newPassword)
        {
            lock (Store)
            {
                var account = User(user);
                if (!Store.ConfirmationTokens.TryGetValue(confirmationToken, out var token) || token.Type != ConfirmationTokenTypes.UserPassword
                    || !string.Equals(token.Data, account.UserName, StringComparison.OrdinalIgnoreCase) || token.Expires < DateTime.UtcNow || string.IsNullOrEmpty(newPassword))
                {
                    throw Fail(HttpStatusCode.Forbidden, "Invalid confirmation token.");
                }
                Store.ConfirmationTokens.Remove(confirmationToken);
                account.PasswordHash = Passwords.CreateHash(newPassword);
            }
        }

        [HttpPost, Route("{userId:int}/roles")]
        public void AddRoles(int userId, [FromBody] IEnumerable<int> roleIds)
        {
            lock (Store)
            {
                var account = User(userId);
                account.RoleIds.AddRange(roleIds.Where(id => Store.Roles.Any(r => r.Id == id) && !account.RoleIds.Contains(id)).Distinct());
            }
        }

        [HttpDelete, Route("{userId:int}/roles")]
        public void RemoveRoles(int userId, [FromBody] IEnumerable<int> roleIds)
        {
            lock (Store)
            {
                User(userId).RoleIds.RemoveAll(roleIds.Contains);
            }
        }
    }

    [RoutePrefix("api/roles"), SignedIn]
    public class RolesController : StoreController
    {
        /// <summary>Anonymous: indicator sign-up reads the role ids without a token.</summary>
        [HttpGet, Route(""), AllowAnonymous]
        public IEnumerable<RoleDto> GetRoles(string context = null)
        {
            lock (Store)
            {
                return Store.Roles.Where(r => context == null || r.Context == context).ToArray();
            }
        }

        [HttpPost, Route("")]
        public void AddRole([FromBody] RoleDto role)
        {
            lock (Store)
            {
                role.Id = Store.Roles.Select(r => r.Id).DefaultIfEmpty().Max() + 1;
                Store.Roles.Add(role);
            }
        }
    }

    /// <summary>Anonymous, as the gateway's password-reset flow calls it without a token.</summary>
    [RoutePrefix("api/conftoken")]
    public class ConfirmationTokenController : StoreController
    {
        [HttpPost, Route("")]
        public ConfirmationTokenDto AddToken([FromBody] ConfirmationTokenDto token)
        {
            lock (Store)
            {
                token.Value = Guid.NewGuid().ToString("N");
                Store.ConfirmationTokens[token.Value] = token;
                return token;
            }
        }

        [HttpGet, Route("{token}")]
        public ConfirmationTokenDto GetToken(string token)
        {
            lock (Store)
            {
                return Store.ConfirmationTokens.TryGetValue(token, out var dto) && dto.Expires >= DateTime.UtcNow ? dto : throw Fail(HttpStatusCode.NotFound, "No such confirmation token.");
            }
        }
    }
}
