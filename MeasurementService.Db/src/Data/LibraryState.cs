/*
 * Flag set for a library's state whose bits combine, for example Published with Locked gives 2 | 4
 * = 6.
 */
using System;

namespace MeasurementService.Db.Data
{
    [Flags]
    public enum LibraryState
    {
        Draft = 1 << 0,
        Published = 1 << 1,
        Locked = 1 << 2,
        Mirror = 1 << 3,
        DiscardedVersion = 1 << 29,
        Deleted = 1 << 30
    }
}
