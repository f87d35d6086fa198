namespace WindowsAuthorizationService.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class UserReferenceIntoHistory : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UserReferenceIntoHistory));
        
        string IMigrationMetadata.Id
        {
            get { return "201908210723146_UserReferenceIntoHistory"; }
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
