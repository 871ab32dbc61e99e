/*
 * Declares text file reads: windows of processed data records, the record count, and parsing of
 * BGT background and LOP sampling-configuration files.
 */
using L200XLibrary.Models;
using System.Collections.Generic;

namespace L200XLibrary.Interfaces
{
    public interface ITextFileReader
    {
        List<L200XProcessedDataModel> ReadProcessedDataRecords(string filename, long offset, long numberOfRecords);
        long GetNumberOfRecordsInFile(string filename);

        L200XBackgroundScatterModel ReadBGTFile(string filename);
        L200XSamplingConfigurationModel ReadLOPFile(string filename);
    }
}
