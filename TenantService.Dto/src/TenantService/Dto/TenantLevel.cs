/*
 * Tenant tiers with explicit values, ordered numerically as Unknown (int.MinValue), Exit 0,
 * Limited 50, Basic 100 and Full 200.
 */
namespace TenantService.Dto
{
    public enum TenantLevel
    {
        Unknown = int.MinValue,
        Exit = 0,
        Basic = 100,
        /// <summary>
        /// Declared after Basic but numerically below it, so compare levels by value, not by
        /// position.
        /// </summary>
        Limited = 50,
        Full = 200
    };
}
