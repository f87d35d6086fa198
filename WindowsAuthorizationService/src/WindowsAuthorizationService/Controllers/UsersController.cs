using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using System.Net;
using WindowsAuthorizationService.Services;
using WindowsAuthorizationService.Repositories;

namespace WindowsAuthorizationService.Controllers
{
    /// <summary>A controller for communicating with and controlling user rights through the UsersService and one database</summary>
    /// This controller inherits ApiController
    [RoutePrefix("api/Users")]
    public class UsersController : ApiController
    {
        /// <summary>Variable containing the users service with full-fledged functionality</summary>
        private UsersService userService;

        /// <summary>Variable containing the users repository with the database gateway</summary>
        private UsersRepository usersRepository;

        /// <summary>Public builder of the controller</summary>
        public UsersController()
        {
            usersRepository = new UsersRepository();
            userService = new UsersService();
        }
        
        /// <summary>Gets all users with DorriNo access</summary>
        /// <returns>A list of users with DorriNo access</returns>
        [HttpGet]
        [Route("GetDorriNoUsers")]
        public List<UserVM> GetDorriNoUsers()
        {
            return usersRepository.GetDorriNoUsers();
        }

        /// <summary>Gets all DorriNo user types</summary>
        /// <returns>A list of DorriNo user types</returns>
        [HttpGet]
        [Route("GetDorriNoUserTypes")]
        public List<UserTypeVM> GetDorriNoUserTypes()
        {
            return usersRepository.GetDorriNoUserTypes();
        }
        
        /// <summary>Gets the current user with their domain, name and type (access rights)</summary>
        /// <returns>The current user</returns>
        [HttpGet]
        [Route("GetCurrentDorriNoUser")]
        public UserVM GetCurrentDorriNoUser()
        {
            return usersRepository.GetCurrentDorriNoUser();
        }

        /// <summary>Updates all users with DorriNo access</summary>
        /// <returns>An HTTP response indicating how the update went</returns>
        [HttpPut]
        [Route("UpdateDorriNoUsers")]
        public async Task<HttpStatusCode> UpdateDorriNoUsers()
        {
            List<WindowsUser> windowsUsers = usersRepository.GetWindowsUsers();
            List<UserVM> dorriNoUsers = usersRepository.GetDorriNoUsers();

            foreach(WindowsUser windowsUser in windowsUsers)
            {
                UserVM dorriNoUser = dorriNoUsers.FirstOrDefault(x => x.Domain == windowsUser.Domain && x.Name == windowsUser.Name);
                if(windowsUser.IsActive && dorriNoUser == null)
                {
                    //If user is in Windows but not in DorriNo, add it to DorriNo
                    await usersRepository.AddDorriNoUser(windowsUser);
                }
                if((!windowsUser.IsActive) && dorriNoUser != null && dorriNoUser.Type != UserType.Terminated)
                {
                    //If user is disabled in Windows and is still in DorriNo, but not terminated, set user state to terminated
                    await userService.ChangeUserType(dorriNoUser.SID, UserType.Terminated);
                }
            }

            foreach(UserVM dorriNoUser in dorriNoUsers)
            {
                if(!windowsUsers.Any(x => x.Domain == dorriNoUser.Domain && x.Name == dorriNoUser.Name))
                {
                    //If user is in DorriNo but NOT in Windows, then set user state to terminated
                    await userService.ChangeUserType(dorriNoUser.SID, UserType.Terminated);
                }
            }

            if(dorriNoUsers.Count == 0)
            {
                //If there were no users, the current user becomes SuperAdmin
                UserVM superAdmin = usersRepository.GetCurrentDorriNoUser();
                await userService.ChangeUserType(superAdmin.SID, UserType.SuperAdmin);
            }

            return HttpStatusCode.OK;
        }

        /// <summary>Updates a user's DorriNo access in the database</summary>
        /// <param name="request">The request containing SID and new access right of user to be updated</param>
        /// <returns>An HTTP response indicating how the update went</returns>
        [HttpPut]
        [Route("UpdateDorriNoUserType")]
        public async Task<HttpStatusCode> UpdateDorriNoUserType(UpdateUserTypeRequest request)
        {
            if(!ModelState.IsValid)
            {
                return HttpStatusCode.BadRequest;
            }

            UserVM currentUser = usersRepository.GetCurrentDorriNoUser();
            if(currentUser?.Type != UserType.SuperAdmin)
            {
                //The current user must be a super admin
                return HttpStatusCode.Unauthorized;
            }

            if(request.UserDomain == currentUser.Domain && request.UserName == currentUser.Name)
            {
                //Users cannot change their own access rights
                return HttpStatusCode.Unauthorized;
            }

            UserVM userToBeUpdated = usersRepository.GetDorriNoUser(request.UserDomain, request.UserName);
            if(userToBeUpdated == null)
            {
                //The user to be updated must have DorriNo access
                return HttpStatusCode.NotFound;
            }

            if(userToBeUpdated.Type == request.NewType)
            {
                //The requested rights cannot be the same as previously
                return HttpStatusCode.BadRequest;
            }

            if((int)request.NewType < 0 || !System.Enum.IsDefined(typeof(UserType), request.NewType))
            {
                //The user to be updated gets the access rights of any of the enum UserType 
                return HttpStatusCode.BadRequest;
            }

            if(userToBeUpdated.Type == UserType.SuperAdmin && request.NewType != UserType.SuperAdmin)
            {
                //Check if it's the only SuperAdmin which would make the community without a SuperAdmin and is therefor illegal
                int numberOfSuperAdmins = usersRepository.GetDorriNoUsers().Count(x => x.Type == UserType.SuperAdmin);
                if(numberOfSuperAdmins == 1)
                {
                    return HttpStatusCode.Unauthorized;
                }
            }

            await userService.ChangeUserType(userToBeUpdated.SID, request.NewType);

            return HttpStatusCode.OK;
        }
    }
}
