/*
 * Distinguishes the three kinds of account a UserDto can be.
 */
namespace AuthorizationService.Dto
{
    public enum UserType
    {
        User,
        Indicator,
        Resource
    }
}
