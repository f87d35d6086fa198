using MeasurementService.Db.Data;
using MeasurementService.Db.Models;
using System.Collections.Generic;

namespace MeasurementService.Services
{
    /// <summary>
    /// Writes the spectra, head and substance files of one library under dbPath. The spectra and
    /// substance writers need the items and a blob dictionary keyed by string. The head file needs
    /// only library info. Substance output also takes a second library object for its languages.
    /// </summary>
    public interface ILibraryExportService
    {
        /// <summary>
        /// Given the library items, create a spectras.txk that can then 
        /// be saved to some location, for instance.
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="library"></param>
        /// <param name="items"></param>
        /// <param name="blobDictionary"></param>
        void WriteSpectraFile(string dbPath, LibraryWithExtendedInfo library, IList<LibraryItem> items, 
            IDictionary<string, byte[]> blobDictionary);

        /// <summary>
        /// Writes the head-file based on the provided library information.
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="library"></param>
        void WriteHeadFile(string dbPath, LibraryWithExtendedInfo library);

        /// <summary>
        /// Writes a substance-file, which in this context is just a CSV-file.
        /// </summary>
        /// <param name="library"></param>
        /// <param name="items"></param>
        void WriteSubstanceFile(string dbPath,
            LibraryWithExtendedInfo library,            
            LibraryWithExtendedInfo libraryLanguages,
            IList<LibraryItem> items, IDictionary<string, byte[]> blobDictionary);
    }
}
