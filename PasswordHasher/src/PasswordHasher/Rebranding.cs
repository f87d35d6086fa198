using System.Linq;

namespace PasswordHasher
{
    /// <summary>
    /// Holds rebranding-related constants. This file can be linked from other projects outside
    /// the solution in order to get consistent branding.
    /// File updated as of 2017-07-27.
    /// </summary>
    public static class Rebranding
    {
        // Common current values
        public const string ProductName = "Jalmetix DorriNo Pharma";       // The Jalmetix DorriNo brand
    }
}
