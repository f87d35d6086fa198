// Stand-in for EntityFramework6.Npgsql: the provider manifest, mapping EDM primitive types to PostgreSQL types.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;
using NpgsqlTypes;

namespace Npgsql
{
    internal class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        // Store type per EDM kind, with the type Npgsql sends parameters as.
        internal static readonly Dictionary<PrimitiveTypeKind, (string Name, NpgsqlDbType DbType)> Types = new Dictionary<PrimitiveTypeKind, (string, NpgsqlDbType)>
        {
            { PrimitiveTypeKind.Binary, ("bytea", NpgsqlDbType.Bytea) },
            { PrimitiveTypeKind.Boolean, ("bool", NpgsqlDbType.Boolean) },
            { PrimitiveTypeKind.Byte, ("int2", NpgsqlDbType.Smallint) },
            { PrimitiveTypeKind.SByte, ("int2", NpgsqlDbType.Smallint) },
            { PrimitiveTypeKind.Int16, ("int2", NpgsqlDbType.Smallint) },
            { PrimitiveTypeKind.Int32, ("int4", NpgsqlDbType.Integer) },
            { PrimitiveTypeKind.Int64, ("int8", NpgsqlDbType.Bigint) },
            { PrimitiveTypeKind.Single, ("float4", NpgsqlDbType.Real) },
            { PrimitiveTypeKind.Double, ("float8", NpgsqlDbType.Double) },
            { PrimitiveTypeKind.Decimal, ("numeric", NpgsqlDbType.Numeric) },
            { PrimitiveTypeKind.DateTime, ("timestamp", NpgsqlDbType.Timestamp) },
            { PrimitiveTypeKind.DateTimeOffset, ("timestamptz", NpgsqlDbType.TimestampTz) },
            { PrimitiveTypeKind.Time, ("interval", NpgsqlDbType.Interval) },
            { PrimitiveTypeKind.Guid, ("uuid", NpgsqlDbType.Uuid) },
            { PrimitiveTypeKind.String, ("text", NpgsqlDbType.Text) },
        };

        public NpgsqlProviderManifest() : base(XmlReader.Create(new StringReader(Xml()))) { }

        static string Xml()
        {
            var types = Types.Values.Select(t => t.Name).Distinct().Select(n =>
                $"<Type Name=\"{n}\" PrimitiveTypeKind=\"{Types.First(t => t.Value.Name == n).Key}\">{Facets(n)}</Type>");
            return "<ProviderManifest Namespace=\"Npgsql\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>"
                + string.Join("", types) + "<Type Name=\"varchar\" PrimitiveTypeKind=\"String\">" + Facets("varchar") + "</Type>"
                + "<Type Name=\"nvarchar\" PrimitiveTypeKind=\"String\">" + Facets("varchar") + "</Type></Types></ProviderManifest>";
        }

        static string Facets(string name)
        {
            switch (name)
            {
                case "text":
                case "varchar":
                    return "<FacetDescriptions><MaxLength Minimum=\"1\" Maximum=\"10485760\" DefaultValue=\"10485760\" Constant=\"false\"/>"
                        + "<Unicode DefaultValue=\"true\" Constant=\"true\"/><FixedLength DefaultValue=\"false\" Constant=\"true\"/></FacetDescriptions>";
                case "bytea":
                    return "<FacetDescriptions><MaxLength Minimum=\"1\" Maximum=\"1073741823\" DefaultValue=\"1073741823\" Constant=\"false\"/><FixedLength DefaultValue=\"false\" Constant=\"true\"/></FacetDescriptions>";
                case "timestamp":
                case "timestamptz":
                case "interval":
                    return "<FacetDescriptions><Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\"/></FacetDescriptions>";
                case "numeric":
                    return "<FacetDescriptions><Precision Minimum=\"1\" Maximum=\"1000\" DefaultValue=\"18\" Constant=\"false\"/><Scale Minimum=\"0\" Maximum=\"1000\" DefaultValue=\"2\" Constant=\"false\"/></FacetDescriptions>";
                default:
                    return "";
            }
        }

        // nvarchar: the SQL Server name a model gives in [Column(TypeName)], stored as varchar or text.

        // Contains on a local list becomes IN (...).
        public override bool SupportsInExpression() => true;

        /// <summary>
        /// Throws for every informationType; EF6.Npgsql returns its store schema definition and
        /// mapping XML for those two requests.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType) => throw new NotSupportedException(informationType);

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            switch (storeType.EdmType.Name)
            {
                case "varchar":
                case "nvarchar": return TypeUsage.CreateStringTypeUsage(edm, true, false, (int)storeType.Facets["MaxLength"].Value);
                case "text": return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "numeric": return TypeUsage.CreateDecimalTypeUsage(edm, (byte)storeType.Facets["Precision"].Value, (byte)storeType.Facets["Scale"].Value);
                default: return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            var store = StoreTypeNameToStorePrimitiveType[Types[kind].Name];
            if (kind == PrimitiveTypeKind.String)
            {
                return edmType.Facets.TryGetValue("MaxLength", false, out var max) && max.Value is int n
                    ? TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, n)
                    : TypeUsage.CreateStringTypeUsage(store, true, false);
            }
            if (kind == PrimitiveTypeKind.Decimal)
            {
                edmType.Facets.TryGetValue("Precision", false, out var p);
                edmType.Facets.TryGetValue("Scale", false, out var s);
                return TypeUsage.CreateDecimalTypeUsage(store, p?.Value as byte? ?? 18, s?.Value as byte? ?? 2);
            }
            return TypeUsage.CreateDefaultTypeUsage(store);
        }
    }
}
