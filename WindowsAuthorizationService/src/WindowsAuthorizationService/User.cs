/*
 * Database record for a service user; Id holds the Windows SID, and Version goes up by one on each
 * type change made by UsersService.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace WindowsAuthorizationService
{
    public class User
    {

    	public DateTime StateValidFrom { get; set; }

        public string Domain { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public UserType Type { get; set; }

    	public int Version { get; set; }
    }
}
