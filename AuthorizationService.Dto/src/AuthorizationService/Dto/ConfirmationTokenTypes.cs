/*
 * Kinds of confirmation token; the single kind confirms a user password.
 */
namespace AuthorizationService.Dto
{
    public enum ConfirmationTokenTypes
    {
        UserPassword
    }
}
