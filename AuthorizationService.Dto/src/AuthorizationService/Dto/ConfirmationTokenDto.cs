using System;

namespace AuthorizationService.Dto
{
    public class ConfirmationTokenDto
    {
        public ConfirmationTokenTypes Type { get; set; }

        /// <summary>
        /// What the token confirms, e.g. the user name for a password change.
        /// </summary>
        public string Data { get; set; }

        public DateTime Expires { get; set; }

        /// <summary>
        /// The token itself, filled in by the service.
        /// </summary>
        public string Value { get; set; }
    }
}
