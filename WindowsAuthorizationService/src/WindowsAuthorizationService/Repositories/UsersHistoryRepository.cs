/*
 * Writes and reads user history snapshots through its own database context. AddUserHistory maps a
 * User into a new row and stamps the updater found through a separately built UsersRepository. The
 * two readers map rows to UserHistoryVM, one filtered by domain and name, the other listing every
 * row with the latest StateValidUntil first.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace WindowsAuthorizationService.Repositories
{
    public class UsersHistoryRepository
    {
        private UsersRepository usersRepository;

        public UsersHistoryRepository()
        {
            usersRepository = new UsersRepository();
        }

        private readonly DorriNoAuthorizationContext db = new DorriNoAuthorizationContext();

        public async Task AddUserHistory(User user)
        {
            var currentDorriNoUser = Mapper.Map<UserHistory>(user);
            // Left empty when this process's Windows account is not registered (the lookup yields null).
            currentDorriNoUser.UpdatedByUserId = usersRepository.GetCurrentDorriNoUser()?.SID;
            db.UsersHistory.Add(currentDorriNoUser);
            // Saves right away on this repository's context, apart from any changes pending in the
            // caller's context.
            await db.SaveChangesAsync();
        }

        public List<UserHistoryVM> GetUserHistory(string domain, string name)
        {
            return Mapper.Map<List<UserHistory>, List<UserHistoryVM>>(db.UsersHistory.Where(x => x.Domain == domain && x.Name == name ).ToList());
        }

        public List<UserHistoryVM> GetUsersHistory()
        {
            return Mapper.Map<List<UserHistory>, List<UserHistoryVM>>(db.UsersHistory.OrderByDescending(x => x.StateValidUntil).ToList());
        }
    }
}
