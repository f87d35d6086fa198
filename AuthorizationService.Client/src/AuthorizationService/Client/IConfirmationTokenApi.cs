/*
 * Declares RestEase calls that create a confirmation token by posting its DTO and read one back by
 * its token string.
 */
using AuthorizationService.Dto;
using RestEase;
using System.Threading.Tasks;

namespace AuthorizationService.Client
{
    public interface IConfirmationTokenApi
    {
        [Post("/api/conftoken")]
        Task<ConfirmationTokenDto> AddToken([Body] ConfirmationTokenDto token);

        [Get("/api/conftoken/{token}")]
        Task<ConfirmationTokenDto> GetToken([Path] string token);
    }
}
