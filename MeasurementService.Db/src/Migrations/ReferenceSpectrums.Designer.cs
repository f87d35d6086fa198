using System.CodeDom.Compiler;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace MeasurementService.Db.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class ReferenceSpectrums : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ReferenceSpectrums));

        string IMigrationMetadata.Id
        {
            get { return "201603181049532_ReferenceSpectrums"; }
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
