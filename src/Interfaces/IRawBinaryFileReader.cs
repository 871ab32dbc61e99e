/*
 * Declares reads of the separate records in a raw binary instrument file, each addressed by file
 * name: user and factory backgrounds, configuration, coefficients, three numeric arrays, and the
 * data records.
 */
using L200XLibrary.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace L200XLibrary.Interfaces
{
    public interface IRawBinaryFileReader
    {
        L200XBackgroundScatterModel GetUserBackground(string filename);
        L200XBackgroundScatterModel GetFactoryBackground(string filename);
        L200XConfigModel GetConfigurationRecord(string filename);
        L200XCoeffModel GetCoefficientRecord(string filename);
        double[] GetDCALRecord(string filename);
        double[] GetTARecord(string filename);
        double[] GetTVRecord(string filename);
        int GetNumberOfDataRecords(string filename);
        /// <summary>
        /// Data records are fetched asynchronously as a window of numberOfRecords starting at
        /// offset; percentComplete is optional and defaults to null.
        /// </summary>
        Task<List<L200XRawDataModel>> GetRawDataRecords(string filename, long offset, long numberOfRecords, IProgress<double> percentComplete = null);
    }
}
