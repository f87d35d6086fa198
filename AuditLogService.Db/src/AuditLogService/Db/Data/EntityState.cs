/*
 * String wrapper for an entity state; the parameterless constructor gives the empty string, which
 * equals the Unknown constant.
 */
using DorriNo.Common.Types;

namespace AuditLogService.Db.Data
{
    public class EntityState: Wrapper<EntityState, string>
    {
        public EntityState() : this("")
        {
        }

        public EntityState(string state) : base(state)
        {
        }

        public EntityState(EntityState state) : base(state.Value)
        {
        }

        public const string Unknown = "";
    }
}
