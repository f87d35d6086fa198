/*
 * Entity Framework context for users and their history, whose connection is resolved from
 * DatabaseConnectionString and whose tables sit in the Users schema.
 */
using System.Data.Entity;
using System.Web;

namespace WindowsAuthorizationService
{
    public class DorriNoAuthorizationContext : DbContext
    {
        public DorriNoAuthorizationContext() : base("DatabaseConnectionString")
        {
        }

        public DbSet<User> Users { get; set; }

        public DbSet<UserHistory> UsersHistory { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("Users");
        }

    }
}
