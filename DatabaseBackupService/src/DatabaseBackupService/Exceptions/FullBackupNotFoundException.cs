/*
 * Exception type with the three standard constructors and no members of its own; nothing here sets
 * extra data on it.
 */
using System;

namespace DatabaseBackupService.Exceptions
{
    public class FullBackupNotFoundException : Exception
    {
        public FullBackupNotFoundException()
        { }

        public FullBackupNotFoundException(string message)
            : base(message)
        { }

        public FullBackupNotFoundException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
