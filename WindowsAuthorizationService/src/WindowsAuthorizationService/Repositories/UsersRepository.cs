/*
 * Reads Windows accounts from the local machine and keeps the service's own user records in the
 * database. Windows data comes from Environment for the current process and from an account search
 * for the machine list. Database users are keyed by the account SID and mapped to UserVM through
 * the static Mapper. GetCurrentDorriNoUser joins both sides by finding the record whose domain and
 * name match the process account.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;

namespace WindowsAuthorizationService.Repositories
{
    public class UsersRepository
    {
        /// <summary>
        /// Local accounts that belong to this group are left out of GetWindowsUsers.
        /// </summary>
        private const string SQL_USERS_GROUP_NAME = "SQLRUserGroupSQLEXPRESS";

        /// <summary>
        /// Built only from the process environment, so it has no SID and is always marked active.
        /// </summary>
        public WindowsUser GetCurrentWindowsUser()
        {
            var user = new WindowsUser
            {
                Name = Environment.UserName,
                Domain = Environment.UserDomainName,
                IsActive = true
            };
            return user;
        }

        public List<WindowsUser> GetWindowsUsers()
        {
            var windowsUsers = new List<WindowsUser>();
            var principalContext = new PrincipalContext(ContextType.Machine, Environment.MachineName);
            var userPrincipal = new UserPrincipal(principalContext);
            // The wildcard name makes the query match every local user account.
            userPrincipal.Name = "*";
            var principalSearcher = new PrincipalSearcher();
            principalSearcher.QueryFilter = userPrincipal;
            var usersCollection = principalSearcher.FindAll();
            // Null when the group does not exist, and then no account is filtered out.
            var groupPrincipal = GroupPrincipal.FindByIdentity(principalContext, SQL_USERS_GROUP_NAME);
            foreach (Principal p in usersCollection)
            {
                using (var user = (UserPrincipal)p)
                {
                    if (groupPrincipal == null || !user.IsMemberOf(groupPrincipal))
                    {
                        var windowsDomain = user.Sid.Translate(typeof(NTAccount)).ToString().Split('\\');
                        var windowsUser = new WindowsUser
                        {
                            Name = user.Name,
                            Domain = windowsDomain[0],
                            IsActive = user.Enabled.Value,
                            SID = user.Sid.ToString()
                        };
                        windowsUsers.Add(windowsUser);
                    }
                }
            }
            return windowsUsers;
        }


        private readonly DorriNoAuthorizationContext db = new DorriNoAuthorizationContext();

        public async Task AddDorriNoUser(WindowsUser windowsUser)
        {
            // A new record starts as Disabled, keyed by the Windows SID, with its state dated now.
            var user = new User
            {
                Id = windowsUser.SID,
                Name = windowsUser.Name,
                Domain = windowsUser.Domain,
                Type = UserType.Disabled,
                StateValidFrom = System.DateTime.Now
            };
            db.Users.Add(user);
            await db.SaveChangesAsync();
        }

        public UserVM GetDorriNoUser(string domain, string name)
        {
            // Returns null when nothing matches; with duplicates only one match is mapped.
            var user = db.Users.FirstOrDefault(x => x.Domain == domain && x.Name == name);
            if (user != null)
            {
                return Mapper.Map<User, UserVM>(user);
            }
            else
            {
                return null;
            }
        }

        public List<UserVM> GetDorriNoUsers()
        {
            // Terminated users are hidden, matching the type list below.
            return Mapper.Map<List<User>, List<UserVM>>(db.Users.Where(x => x.Type != UserType.Terminated).ToList());
        }

        public List<UserTypeVM> GetDorriNoUserTypes()
        {
            var result = new List<UserTypeVM>();
            var enumValues = Enum.GetValues(typeof(UserType));
            foreach (var enumValue in enumValues)
            {
                // Terminated is not offered as a choice; the remaining types are sorted by numeric
                // value.
                if ((UserType)enumValue != UserType.Terminated)
                {
                    var lookUp = new UserTypeVM
                    {
                        Name = enumValue.ToString(),
                        Value = Convert.ToInt32(enumValue)
                    };
                    result.Add(lookUp);
                }
            }
            return result.OrderBy(x => x.Value).ToList();
        }

        public UserVM GetCurrentDorriNoUser()
        {
            var currentWindowsUser = GetCurrentWindowsUser();
            // Null when the process account has no record, since AutoMapper maps a null source to
            // null.
            var user = Mapper.Map<User, UserVM>(db.Users.FirstOrDefault(x => x.Domain == currentWindowsUser.Domain && x.Name == currentWindowsUser.Name));
            return user;
        }
    }
}
