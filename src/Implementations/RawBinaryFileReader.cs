/*
 * Reads a raw binary file by opening it anew on every call and passing the stream to the
 * IDataRecordParser, so each read starts at the beginning and no stream outlives a call. Header
 * records go through the generic Read helper with the matching parser method. Data records, which
 * carry DATA_RecordID, are counted by searching until the parser returns null, or skipped past and
 * then read in order. The parser given at construction is the only state.
 */
using L200XLibrary.Interfaces;
using L200XLibrary.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace L200XLibrary.Implementations
{
    /// <summary>
    /// Reads a raw binary file through an IDataRecordParser. Each header getter opens its own
    /// stream, because the parser's search only moves forward.
    /// </summary>
    public class RawBinaryFileReader : IRawBinaryFileReader
    {
        #region Fields
        /// <summary>
        /// Set only by the constructor and never checked, so a null parser fails at the first read
        /// with NullReferenceException.
        /// </summary>
        private IDataRecordParser _dataRecordParser;
        #endregion

        #region Constructors
        public RawBinaryFileReader(IDataRecordParser dataRecordParser)
        {
            _dataRecordParser = dataRecordParser;
        }
        #endregion

        #region Methods
        public L200XBackgroundScatterModel GetUserBackground(string filename)
        {
            return Read(filename, _dataRecordParser.GetUserBackgroundRecord);
        }

        public L200XBackgroundScatterModel GetFactoryBackground(string filename)
        {
            return Read(filename, _dataRecordParser.GetFactoryBackgroundRecord);
        }

        public L200XConfigModel GetConfigurationRecord(string filename)
        {
            return Read(filename, _dataRecordParser.GetConfigurationRecord);
        }

        public L200XCoeffModel GetCoefficientRecord(string filename)
        {
            return Read(filename, _dataRecordParser.GetCoefficientRecord);
        }

        public double[] GetDCALRecord(string filename)
        {
            return Read(filename, _dataRecordParser.GetDCALRecord);
        }

        public double[] GetTARecord(string filename)
        {
            return Read(filename, _dataRecordParser.GetTARecord);
        }

        public double[] GetTVRecord(string filename)
        {
            return Read(filename, _dataRecordParser.GetTVRecord);
        }

        public int GetNumberOfDataRecords(string filename)
        {
            var count = 0;
            // Each FindRecordBytes call resumes where the last one left the stream, so the whole
            // file is scanned once, one match per data record.
            using (var stream = File.OpenRead(filename))
                while (_dataRecordParser.FindRecordBytes(stream, L200XFirmwareConstants.DATA_RecordID) != null)
                    count++;
            return count;
        }

        /// <summary>
        /// Offset counts data records only (0 is the first data record); fewer records come back
        /// where the file ends.
        /// </summary>
        public async Task<List<L200XRawDataModel>> GetRawDataRecords(string filename, long offset, long numberOfRecords, IProgress<double> percentComplete = null)
        {
            var records = new List<L200XRawDataModel>();
            using (var stream = File.OpenRead(filename))
            {
                // Each search here consumes one data record; with offset 3 and a file of two, the
                // third search returns null and an empty list comes back.
                for (long i = 0; i < offset; i++)
                    if (_dataRecordParser.FindRecordBytes(stream, L200XFirmwareConstants.DATA_RecordID) == null)
                        return records;
                // A count of zero or less reads nothing. Progress is the share of the requested
                // count (25 of 100 reports 25), so it stays below 100 when the file ends early.
                while (records.Count < numberOfRecords)
                {
                    var record = await _dataRecordParser.GetRawDataRecord(stream);
                    if (record == null)
                        break;
                    records.Add(record);
                    percentComplete?.Report(records.Count * 100.0 / numberOfRecords);
                }
            }
            return records;
        }

        private T Read<T>(string filename, Func<Stream, T> read)
        {
            // The stream is disposed as soon as read returns, so the parser method must finish
            // with it inside the call.
            using (var stream = File.OpenRead(filename))
                return read(stream);
        }
        #endregion
    }
}
