/*
 * Says who started an audit entry: a kind of actor plus a wrapped string identifier. The
 * parameterless constructors use ActorTypes.None and a new copy of the empty Unknown identifier,
 * so the shared static is not handed out.
 */
using System;
using AuditLogService.Dto;

namespace AuditLogService.Dto
{
	public class ActorDto
	{
		public ActorDto()
			: this(ActorTypes.None,  new ActorIdDto(ActorIdDto.Unknown))
		{

		}

        public ActorDto(ActorTypes type, ActorIdDto actorId)
		{
			Type = type;
            Id = actorId;
        }

        /// <summary>
        /// Shallow copy: both actors share one ActorIdDto instance, so setting Id.Id on one changes
        /// the other. A null argument throws NullReferenceException.
        /// </summary>
        public ActorDto(ActorDto actorDto)
			: this(actorDto.Type, actorDto.Id)
        {

        }

        public ActorTypes Type { get; set; }
        
        // Username, device/instrument serial number, AppName in case of DorriNo
        public ActorIdDto Id { get; set; }
	}

	public class ActorIdDto
	{
        public static readonly ActorIdDto Unknown = new ActorIdDto("");

		public ActorIdDto()
			: this(Unknown)
		{
            
		}

        public ActorIdDto(string id)
        {
            Id = id;
        }

        public ActorIdDto(ActorIdDto actorIdDto)
			: this(actorIdDto.Id)
		{
		}

		public string Id { get; set; }

		public override string ToString()
		{
			return Id;
		}
    }
}
