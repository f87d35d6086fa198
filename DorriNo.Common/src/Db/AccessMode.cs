namespace DorriNo.Common.Db
{
    /// <summary>
    /// Which connection of a database a repository works on. Read and Write are the names some
    /// callers use for ReadOnly and ReadWrite.
    /// </summary>
    public enum AccessMode
    {
        ReadOnly,
        ReadWrite,
        Read = ReadOnly,
        Write = ReadWrite
    }
}
