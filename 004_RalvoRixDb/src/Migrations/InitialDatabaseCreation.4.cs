namespace RalvoRix.Db.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class InitialDatabaseCreation : DbMigration, IMigrationMetadata
    {
    }
}
