/*
 * Flag set for a library item's state; bits 3, 4 and 30 can combine, and Default means no flag.
 */
using System;

namespace MeasurementService.Db.Data
{
    [Flags]
    public enum LibraryItemState
    {
        Default = 0,
        Mirror = 1 << 3,
        PartialMirror = 1 << 4,
        Deleted = 1 << 30
    }
}
