// Stand-in for the AuthorizationService: its users, roles, sign-in tokens and confirmation tokens, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using AuthorizationService.Dto;
using DorriNo.Common.Cipher;

namespace AuthorizationService
{
    /// <summary>A user with the hash of its password and the ids of the roles it holds.</summary>
    public class Account : UserDto
    {
        public string PasswordHash { get; set; }

        public List<int> RoleIds { get; set; } = new List<int>();
    }

    /// <summary>A sign-in token's user and active tenant.</summary>
    public class Session
    {
        public Account User;
        public string Tenant;
    }

    /// <summary>Every member is used under lock (Store.Current).</summary>
    public class Store
    {
        public static Store Current;

        public List<RoleDto> Roles { get; set; } = new List<RoleDto>();

        public List<Account> Users { get; set; } = new List<Account>();

        public Dictionary<string, Session> Sessions { get; } = new Dictionary<string, Session>();

        public Dictionary<string, ConfirmationTokenDto> ConfirmationTokens { get; } = new Dictionary<string, ConfirmationTokenDto>();

        public Account FindUser(string userName) => Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The tenants of the user's roles; "*" first when it holds a role for every tenant.</summary>
        public string[] Tenants(Account user) => Roles.Where(r => user.RoleIds.Contains(r.Id)).Select(r => r.Context).Distinct().OrderBy(c => c == "*" ? 0 : 1).ToArray();

        public UserDto ToDto(Account a, string currentTenant = null) => new UserDto
        {
            Id = a.Id, UserName = a.UserName, Email = a.Email, FirstName = a.FirstName, MiddleName = a.MiddleName, LastName = a.LastName,
            Organization = a.Organization, Title = a.Title, Type = a.Type, CurrentTenant = currentTenant,
            // The link id equals the role id, so RemoveRoles may be given either (as in the standalone's LocalSettings).
            Roles = Roles.Where(r => a.RoleIds.Contains(r.Id)).Select(r => new UserRoleDto { Id = r.Id, UserRoleId = r.Id, Name = r.Name, Context = r.Context }).ToArray()
        };

        /// <summary>
        /// The request carries a live sign-in token ("Authorization: Bearer") or a fresh cipher token
        /// ("Authorization: Cipher", DorriNo.Common's default key, one minute as the services accept them).
        /// </summary>
        public bool IsSignedIn(HttpRequestMessage request)
        {
            var authorization = request.Headers.Authorization;
            if (authorization?.Scheme == "Bearer")
            {
                return Sessions.ContainsKey(authorization.Parameter ?? "");
            }
            if (authorization?.Scheme == "Cipher")
            {
                try
                {
                    return new CipherToken(null, null, null).FromTokenString(authorization.Parameter).VerifyTimestamp(TimeSpan.FromMinutes(1));
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
