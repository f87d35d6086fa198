namespace AuthorizationService.Dto
{
    public class UserRoleDto
    {
        public int Id { get; set; }

        /// <summary>
        /// Id of the user's assignment of this role, used to remove it.
        /// </summary>
        public int UserRoleId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The tenant the role is held in.
        /// </summary>
        public string Context { get; set; }
    }
}
