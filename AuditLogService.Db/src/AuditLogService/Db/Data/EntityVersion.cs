/*
 * Integer version of an Entity on the shared Version base; scope rows may also carry no version.
 */
using DorriNo.Common.Types;

namespace AuditLogService.Db.Data
{
    public class EntityVersion: Version<EntityVersion, Entity>
    {
        public EntityVersion()
        {
        }

        public EntityVersion(int version) : base(version)
        {
        }

        public EntityVersion(EntityVersion version) : base(version)
        {
        }
    }
}
