using Newtonsoft.Json;

namespace NorviVia.Dto.Indicator
{
    /// <summary>
    /// Represents authentication information of a tenant that a indicator has been taken into use with.
    /// </summary>
    public class AuthenticationV1Dto
    {
        /// <summary>
        /// Tenant token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Tenant server ID.
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// Tenant server name.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Tenant ID.
        /// </summary>
        public string TenantId { get; set; }

        /// <summary>
        /// Tenant name.
        /// </summary>
        public string TenantName { get; set; }
    }
}
