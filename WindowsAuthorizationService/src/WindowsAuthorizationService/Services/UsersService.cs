/*
 * Changes a stored user's type and records the previous state in the history table. The user is
 * read and saved through this class's own context, and the snapshot goes through a
 * UsersHistoryRepository with a separate context.
 */
using System.Threading.Tasks;
using WindowsAuthorizationService.Repositories;

namespace WindowsAuthorizationService.Services
{
    public class UsersService
    {
        private UsersHistoryRepository usersHistoryRepository;

        private UsersRepository usersRepository;

        public UsersService()
        {
            usersRepository = new UsersRepository();
            usersHistoryRepository = new UsersHistoryRepository();
        }

        private readonly DorriNoAuthorizationContext db = new DorriNoAuthorizationContext();

        public async Task ChangeUserType(string dorriNoUserId, UserType userType)
        {
            var dorriNoUser = db.Users.Find(dorriNoUserId);
            // Must run before the fields change, so the snapshot keeps the old type, version and
            // start date.
            await usersHistoryRepository.AddUserHistory(dorriNoUser);
            dorriNoUser.Type = userType;
            dorriNoUser.Version++;
            dorriNoUser.StateValidFrom = System.DateTime.Now;
            await db.SaveChangesAsync();
        }
    }
}
