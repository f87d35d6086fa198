/*
 * Declares an internal exception type whose only constructor passes a message to Exception.
 */
using System;

namespace MeasurementService.Services
{
    class InvalidStateException : Exception
    {
        public InvalidStateException(string message) : base(message)
        {
        }
    }
}
