/*
 * Actor pairs an actor category from Types with a string-backed ActorId, and exposes the base
 * class's Category and Wrapper as Type and Id. ActorId is a string id typed by Actor. A default
 * Actor has category None and an empty id.
 */
using DorriNo.Common.Types;

namespace AuditLogService.Db.Data
{
    public class Actor : CategorizedWrapper<Actor, Actor.Types, string, ActorId>
    {
        public enum Types
        {
            None,
            User,
            Op,
            Instrument,
            DorriNo
        }

        public Actor() : base(Types.None, new ActorId("")) { }
        public Actor(Types type, ActorId actorId) : base(type, actorId) { }
        public Actor(Actor actor) : base(actor) { }

        public Types Type
        {
            get => Category;
            set => Category = value;
        }

        public ActorId Id
        {
            get => Wrapper;
            set => Wrapper = value;
        }
    }

    public class ActorId : StringId<ActorId, Actor>
    {
        public ActorId() : base("") { }
        public ActorId(string id) : base(id) { }
        public ActorId(ActorId actorId) : base(actorId) { }
    }
}
