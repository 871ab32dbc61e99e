using System.IO;
using System.Threading.Tasks;
using L200XLibrary.Models;

namespace L200XLibrary.Interfaces
{
    /// <summary>
    /// Reads records from a stream or parses records that were already extracted as bytes or text.
    /// </summary>
    public interface IDataRecordParser
    {
        Task<L200XRawDataModel> GetRawDataRecord(Stream stream);

        L200XConfigModel GetConfigurationRecord(Stream stream);

        L200XCoeffModel GetCoefficientRecord(Stream stream);

        L200XBackgroundScatterModel GetUserBackgroundRecord(Stream stream);

        L200XBackgroundScatterModel GetFactoryBackgroundRecord(Stream stream);

        double[] GetTARecord(Stream stream);

        double[] GetTVRecord(Stream stream);

        double[] GetDCALRecord(Stream stream);

        /// <summary>
        /// Find the next occurrence of a record type indicated by an 8 bit (1-byte) number
        /// </summary>
        /// <param name="stream">a FileStream or CommsStream from which to read</param>
        /// <param name="recordID"></param>
        /// <returns>an array of bytes where the third byte is ID and the second and first represent packed character pairs</returns>
        Task<byte[]> FindRecordBytesAsync(Stream stream, int recordID);

        /// <summary>
        /// Synchronous counterpart of FindRecordBytesAsync.
        /// </summary>
        byte[] FindRecordBytes(Stream stream, int recordID);

        bool MoveStreamToRecord(Stream stream, int recordID);

        L200XRawDataModel ParseDataRecord(string stringRecord);

        L200XRawDataModel ParseDataRecord(byte[] byteRecord);

        L200XBackgroundScatterModel ParseBackgroundRecord(byte[] byteRecord);

        L200XBackgroundScatterModel ParseBackgroundRecord(string stringRecord);

        L200XCoeffModel ParseCoeffRecord(byte[] byteRecord);

        L200XConfigModel ParseConfigRecord(byte[] byteRecord);

        double[] ParseDCALRecord(byte[] byteRecord);

        /// <summary>
        /// Fills the caller's destination array rather than returning a new one.
        /// </summary>
        void ParseTATVRecord(byte[] byteRecord, double[] destination, bool firstRecord);
    }
}
