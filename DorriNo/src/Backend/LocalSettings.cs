/*
 * Supplies fixed single-machine settings for the standalone backend: one tenant with id "local",
 * three roles, user objects for plain, admin and indicator logins, and the tokens that the
 * authentication service matches against. Paths come from the environment: the web root is a
 * Frontend folder beside the running assembly, logs go under the user profile, and the database
 * connection string is read from the application configuration file. It is registered as a single
 * instance, so the lazily created admin token stays the same for the whole process.
 */
using AuthorizationService.Dto;
using log4net;
using System;
using System.Configuration;
using DorriNo.Common.Autofac;
using System.IO;
using System.Management;
using System.Reflection;
using TenantService.Dto;

namespace DorriNo.StandaloneApp.Backend
{
    [SingleInstance]
    public class LocalSettings : ISettings
    {
        private readonly ILog log;
        private const string LocalTenantId = "local";
        /// <summary>
        /// The role objects below read these ids once, when the type initializes, because static
        /// initializers run in textual order; changing these fields afterwards does not alter those
        /// roles.
        /// </summary>
        public static short UserId = 1;
        public static short AdminId = 2;
        public static short IndicatorId = 100;

        private readonly static UserRoleDto UserRole = new UserRoleDto { UserRoleId = UserId, Context = LocalTenantId, Id = UserId, Name = "User" };
        private readonly static UserRoleDto AdminRole = new UserRoleDto { UserRoleId = AdminId, Context = LocalTenantId, Id = AdminId, Name = "Admin" };
        private readonly static UserRoleDto IndicatorRole = new UserRoleDto { UserRoleId = IndicatorId, Context = LocalTenantId, Id = IndicatorId, Name = "Indicator" };

        /// <summary>
        /// Stays null until AdminUserToken is first read.
        /// </summary>
        private string _adminUserToken;

        public string UserToken { get; } = "User";
        public string IndicatorToken { get; } = "Indicator";

        public LocalSettings(ILog log)
        {
            this.log = log;
            // WebRoot is a Frontend folder next to the executing assembly; an assembly in C:\App
            // gives C:\App\Frontend.
            var currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            WebRoot = Path.Combine(currentDirectory, "Frontend");
        }

        public string LogsPath => Environment.GetEnvironmentVariable("USERPROFILE") + "\\Jalmetix DorriNo Pharma\\Logs";
        public string NorriTorServiceName => "Jalmetix Indicator Configurator";

        public bool TryGetNorriTorPath(out string directoryName)
        {
            // Binds to the WMI Win32_Service instance whose Name matches; nothing is fetched until
            // Get is called.
            using (var query = new ManagementObject("Win32_Service.Name='" + NorriTorServiceName + "'"))
            {
                // Assigned before anything can fail, so the out parameter is set on every return
                // path.
                directoryName = null;

                try
                {
                    // Throws ManagementException when no such service exists, which is reported as
                    // false.
                    query.Get();
                }
                catch (ManagementException ex)
                {
                    log.Error($"Cannot determine path to \"{NorriTorServiceName}\". Was the service properly installed?", ex);
                    return false;
                }

                var pathName = query["PathName"];

                if (pathName != null)
                {
                    // The reported path may be quoted; trimming the quotes lets GetDirectoryName
                    // split it, so a quoted C:\Svc\svc.exe gives C:\Svc.
                    var path = pathName.ToString().Trim('"');
                    directoryName = Path.GetDirectoryName(path);
                    return true;
                }
            }

            // Reached when the service exists but reports no PathName; directoryName stays null.
            return false;
        }

        public string ServerInstance => @".\SQLEXPRESS";

        public string GetDatabaseName(String suffix = null)
        {
            // A null or whitespace suffix yields dorrino.local, and "test" yields
            // dorrino.local_test.
            return (string.IsNullOrWhiteSpace(suffix)) ? $"dorrino.local" : $"dorrino.local_{suffix}";
        }

        /// <summary>
        /// Names only the server, uses Windows authentication and selects no database.
        /// </summary>
        public string ConnectionString => $"Data Source={ServerInstance}; Integrated Security = True;";

        public string GetDatabaseConnectionString(String suffix = null)
        {
            // Reads the "DatabaseConnectionString" entry from the application configuration file.
            return ConfigurationManager.ConnectionStrings["DatabaseConnectionString"].ConnectionString;
        }

        public string LocalUserLogin => "Local User";

        public UserRoleDto[] LocalUserRoles => new[] { UserRole, AdminRole };

        /// <summary>
        /// Each read builds a new user object, but the role objects are shared static instances.
        /// </summary>
        public UserDto User => new UserDto
        {
            CurrentTenant = LocalTenantId,
            UserName = Environment.UserName,
            Roles = new[] { UserRole }
        };

        public UserDto AdminUser => new UserDto
        {
            CurrentTenant = LocalTenantId,
            UserName = Environment.UserName,
            Roles = new[] { UserRole, AdminRole }
        };

        /// <summary>
        /// Unlike the other two users it has no user name, and it is typed as an indicator.
        /// </summary>
        public UserDto IndicatorUser => new UserDto
        {
            CurrentTenant = LocalTenantId,
            Type = UserType.Indicator,
            Roles = new[] { IndicatorRole }
        };

        /// <summary>
        /// Built anew on each access, and uses the configured connection string for both reading
        /// and writing.
        /// </summary>
        public TenantDto Tenant => new TenantDto { Id = LocalTenantId, Name = "Local", SqlConnectionRead = GetDatabaseConnectionString(), SqlConnectionWrite = GetDatabaseConnectionString(), Level = TenantLevel.Full };

        public string WebRoot { get; set; }

        public string AdminUserToken
        {
            get
            {
                // The first read creates a random GUID string and later reads return it unchanged,
                // so a token handed out at login keeps verifying until the process ends.
                if (_adminUserToken == null)
                {
                    _adminUserToken = Guid.NewGuid().ToString();
                }

                return _adminUserToken;
            }
        }
    }
}
