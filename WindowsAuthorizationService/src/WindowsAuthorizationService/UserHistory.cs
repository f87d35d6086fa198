/*
 * Database row holding one past state of a user, valid from StateValidFrom until StateValidUntil;
 * UserID links it to that User's Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace WindowsAuthorizationService
{
    public class UserHistory
    {
        public string Domain { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public DateTime StateValidFrom { get; set; }

        public DateTime StateValidUntil { get; set; }

        public UserType Type { get; set; }

        /// <summary>
        /// UpdatedByUserId is the foreign key, so this navigation loads the User with that Id.
        /// </summary>
        [ForeignKey("UpdatedByUserId")]
        public virtual User UpdatedByUser { get; set; }
        
        public string UpdatedByUserId { get; set; }

        public string UserID { get; set; }

        public int Version { get; set; }
    }
}
