/*
 * Contract for the configuration values the backend reads: log and helper-service paths, SQL
 * Server instance, database names and connection strings, user and tenant DTOs with their tokens,
 * and the local login and roles. The database name and connection-string getters take an optional
 * suffix. WebRoot is the only settable member.
 */
using AuthorizationService.Dto;
using DorriNo.StandaloneApp.Backend.Initialisation.Database;
using TenantService.Dto;

namespace DorriNo.StandaloneApp.Backend
{
    public interface ISettings
    {
        string LogsPath { get; }
        string NorriTorServiceName { get; }
        bool TryGetNorriTorPath(out string directoryName);
        string ServerInstance { get; }
        string GetDatabaseName(string suffix = null);
        string ConnectionString { get; }
        string GetDatabaseConnectionString(string suffix = null);
        UserDto User { get; }
        UserDto AdminUser { get; }
        UserDto IndicatorUser { get; }
        string UserToken { get; }
        string AdminUserToken { get; }
        string IndicatorToken { get; }
        TenantDto Tenant { get; }
        string LocalUserLogin { get; }
        UserRoleDto[] LocalUserRoles { get; }
        string WebRoot { get; set; }
    }
}
