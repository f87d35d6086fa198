/*
 * Pairing states. Unknown is -1, so the zero default is Paired, not Unknown.
 */
namespace RalvoRix.Dto
{
    public enum PairingStatus
    {
        Unknown = -1,
        Paired = 0,
        NotPaired,
        PairedToWrong,
    }
}
