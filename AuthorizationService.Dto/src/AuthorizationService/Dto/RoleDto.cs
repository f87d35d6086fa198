/*
 * A role with its id, name and context string.
 */
namespace AuthorizationService.Dto
{
    public class RoleDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Context { get; set; }
    }
}
