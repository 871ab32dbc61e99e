/*
 * Declares writes to a raw binary file, either arbitrary bytes or one raw data record.
 */
using L200XLibrary.Models;

namespace L200XLibrary.Interfaces
{
    public interface IRawBinaryFileWriter
    {
        void WriteBytes(string filename, byte[] bytes);
        void WriteRawDataRecord(string filename, L200XRawDataModel record);
    }
}
