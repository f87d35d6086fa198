namespace WindowsAuthorizationService.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class initial : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(initial));
        
        string IMigrationMetadata.Id
        {
            get { return "201907171244216_initial"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
