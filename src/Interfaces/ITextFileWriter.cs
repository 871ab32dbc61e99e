/*
 * Declares text writers that mirror ITextFileReader: CSV output of processed or raw records, plus
 * BGT background and LOP sampling-configuration files, each addressed by file name.
 */
using L200XLibrary.Models;

namespace L200XLibrary.Interfaces
{
    public interface ITextFileWriter
    {
        void WriteProcessedRecordCSV(string filename, L200XProcessedDataModel processedRecord);
        void WriteRawRecordCSV(string filename, L200XRawDataModel rawDataRecord);
        void WriteBGTFile(string filename, L200XBackgroundScatterModel backgroundRecord);
        void WriteLOPFile(string filename, L200XSamplingConfigurationModel config);
    }
}
