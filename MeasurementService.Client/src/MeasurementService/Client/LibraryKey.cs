/*
 * Parses a library reference of the form id or id/version into Id and an optional Version, and
 * ToString writes it back in the same form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeasurementService.Client
{
    public class LibraryKey
    {
        public LibraryKey(string libraryId)
        {
            if (string.IsNullOrWhiteSpace(libraryId))
            {
                throw new ArgumentException($"Empty {nameof(libraryId)} (${libraryId}).");
            }
            // For example, "lib/3" gives Id lib and Version 3, and "lib" leaves Version null.
            // "a/b/c" splits into three parts and is rejected.
            var splittedLibraryId = libraryId.Split('/');
            if (splittedLibraryId.Length > 2)
            {
                throw new ArgumentException($"Invalid {nameof(libraryId)} ${libraryId}.");
            }
            Id = splittedLibraryId[0];
            // This catches input such as "/3", whose first part is empty.
            if (string.IsNullOrWhiteSpace(Id))
            {
                throw new ArgumentException($"Invalid {nameof(Id)} (${Id}) in {nameof(libraryId)} ${libraryId}.");
            }
            if (splittedLibraryId.Length == 2)
            {
                try
                {
                    // A non-numeric or empty part, as in "lib/", makes int.Parse throw, and the
                    // error is rethrown as an ArgumentException wrapping the original.
                    Version = int.Parse(splittedLibraryId[1]);
                }
                catch (Exception e)
                {
                    throw new ArgumentException($"Invalid version ${splittedLibraryId[1]} in {nameof(libraryId)} ${libraryId}.", e);
                }
            }
        }

        public string Id { get; set; }
        public int? Version { get; set; }

        public static IList<LibraryKey> GetLibraryKeys(IEnumerable<string> libraries)
        {
            // A null input gives an empty list. ToList parses every entry at once, so one bad id
            // makes the whole call throw.
            return libraries?.Select(libraryId => new LibraryKey(libraryId)).ToList() ?? new List<LibraryKey>();
        }

        public override string ToString()
        {
            if (Version.HasValue)
            {
                return $"{Id}/{Version}";
            }
            return Id;
        }
    }
}
