/*
 * Declares an internal message-only exception, thrown when an image capture update finds no active
 * record.
 */
using System;

namespace MeasurementService.Services
{
    class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message) : base(message)
        {     
        }
    }
}
