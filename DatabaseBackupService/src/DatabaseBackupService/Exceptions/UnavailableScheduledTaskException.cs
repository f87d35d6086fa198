/*
 * Signals that no scheduler task has the requested name; the scheduled-task service throws it, and
 * DeleteFullBackupCmd turns it into false.
 */
using System;

namespace DatabaseBackupService.Exceptions
{
    public class UnavailableScheduledTaskException : Exception
    {
        public UnavailableScheduledTaskException()
        { }

        public UnavailableScheduledTaskException(string message)
            : base(message)
        { }

        public UnavailableScheduledTaskException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
