/*
 * Single-step contract that combines a raw record with coefficients into a processed record.
 */
using L200XLibrary.Models;

namespace L200XLibrary.Interfaces
{
    public interface IDataRecordProcessor
    {
        L200XProcessedDataModel ApplyMetaDataCoefficients(L200XRawDataModel rawDataRecord, L200XCoeffModel coefficients);
    }
}
