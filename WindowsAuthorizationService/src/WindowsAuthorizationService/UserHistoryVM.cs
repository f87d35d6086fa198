/*
 * Client view of a history row: dates as formatted strings, the updater cut down to a LiteUserVM,
 * and no row Id.
 */
using System;
using System.Web;

namespace WindowsAuthorizationService
{
    public class UserHistoryVM
    {
        public string Domain { get; set; }

        public string Name { get; set; }

        public string StateValidFrom { get; set; }

        public string StateValidUntil { get; set; }

        public UserType Type { get; set; }

        public virtual LiteUserVM UpdatedByUser { get; set; }

        public string UserID { get; set; }

        public int Version { get; set; }
    }
}
