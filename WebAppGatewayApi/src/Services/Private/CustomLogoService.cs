/*
 * Stores, reads and deletes a single logo image as a blob at image/customLogo.png, always in the
 * default tenant repository. Reading needs no user. Setting or clearing first loads the current
 * user and requires an Admin or SystemAdmin role, throwing UnauthorizedAccessException otherwise.
 * HasCustomLogo reuses GetCustomLogo, so it downloads the whole image to give its answer.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AuthorizationService.Client;
using BlobRepositoryService.Client;
using DorriNo.Common.Autofac;
using log4net;
using TenantService.Client;
using Repository = BlobRepositoryService.Client.Repository;

namespace WebAppGatewayApi.Services.Private
{
    [InstancePerRequest]
    class CustomLogoService : ICustomLogoService
    {
        private readonly IBlobRepositoryClient blobRepositoryClient;
        private readonly ILog log;
        private readonly ITenantApi tenantApi;
        private readonly IAuthenticationApi authenticationApi;

        public string CustomLogoFileName => "customLogo.png";

        private string Path => $"image/{CustomLogoFileName}";

        public CustomLogoService(IBlobRepositoryClient blobRepositoryClient, ILog log, ITenantApi tenantApi, IAuthenticationApi authenticationApi)
        {
            this.blobRepositoryClient = blobRepositoryClient;
            this.log = log;
            this.tenantApi = tenantApi;
            this.authenticationApi = authenticationApi;
        }

        /// <summary>
        /// True whenever GetCustomLogo yields non-null bytes.
        /// </summary>
        public async Task<bool> HasCustomLogo()
        {
            return await GetCustomLogo() != null;
        }

        public async Task<byte[]> GetCustomLogo()
        {
            // With no blob client there is no logo, so HasCustomLogo reports false instead of
            // throwing.
            if (blobRepositoryClient == null)
                return null;

            return await blobRepositoryClient.GetBlob(Repository.DefaultTenant, Path);
        }

        public async Task SetCustomLogo(byte[] bytes)
        {
            var user = await authenticationApi.GetCurrentUser();
            // The permission check runs before logging and writing, so a refused user changes
            // nothing.
            CheckPermissions(user);

            log.Info($"Setting logo for {user.CurrentTenant}");
            await blobRepositoryClient.PutBlob(bytes, Repository.DefaultTenant, Path);
        }

        public async Task ClearCustomLogo()
        {
            var user = await authenticationApi.GetCurrentUser();
            CheckPermissions(user);

            log.Info($"Clearing logo for {user.CurrentTenant}");
            await blobRepositoryClient.DeleteBlob(Repository.DefaultTenant, Path);
        }

        /// <summary>
        /// Throws unless at least one role is named Admin or SystemAdmin. A user with no roles also
        /// fails, because All returns true on an empty list.
        /// </summary>
        private static void CheckPermissions(AuthorizationService.Dto.UserDto user)
        {
            if (user.Roles.All(role => role.Name != "Admin" && role.Name != "SystemAdmin"))
                throw new UnauthorizedAccessException();
        }
    }
}
