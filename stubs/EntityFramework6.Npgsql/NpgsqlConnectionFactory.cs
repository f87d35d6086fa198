// Stand-in for EntityFramework6.Npgsql: the default connection factory named in <entityFramework><defaultConnectionFactory>.
using System.Data.Common;
using System.Data.Entity.Infrastructure;

namespace Npgsql
{
    public class NpgsqlConnectionFactory : IDbConnectionFactory
    {
        // A connection string is used as it is; a plain name becomes the database on the local server.
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new NpgsqlConnection(nameOrConnectionString.Contains("=") ? nameOrConnectionString : "Host=localhost;Database=" + nameOrConnectionString);
        }
    }
}
