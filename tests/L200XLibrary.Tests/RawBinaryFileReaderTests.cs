/*
 * Builds a five-record raw binary file with RecordBytes and reads each part back through
 * RawBinaryFileReader: the header records, the record count, and a range of data records with
 * progress reports.
 */
using System.Linq;
using System.Threading.Tasks;
using L200XLibrary.Implementations;
using Xunit;

namespace L200XLibrary.Tests
{
    public class RawBinaryFileReaderTests
    {
        [Fact]
        public async Task ReadsHeaderRecordsCountAndARangeThatRunsPastTheEnd()
        {
            var path = RecordBytes.TempPath("test.RBN");
            RecordBytes.WriteRawFile(path, Enumerable.Range(0, 5).Select(RecordBytes.DataRecord).ToArray());
            var reader = new RawBinaryFileReader(new DataRecordParser());

            Assert.Equal(5, reader.GetNumberOfDataRecords(path));
            var config = reader.GetConfigurationRecord(path);
            Assert.Equal(2028, config.SerialNumber);
            Assert.Equal(40000u, config.VCC);
            Assert.Equal(1300, reader.GetFactoryBackground(path).TransmittedPower);
            Assert.Equal(1000, reader.GetUserBackground(path).TransmittedPower);
            Assert.Equal(new double[] { 1, 2, 0, 0 }, reader.GetTVRecord(path).Take(4));
            Assert.Equal(6, reader.GetTARecord(path)[29]);

            var progress = new RecordBytes.Progress();
            // A range from index 3 with 10 as its limit yields only records 3 and 4 of the five,
            // reporting progress as 10 then 20. Starting at index 5 yields nothing.
            var records = await reader.GetRawDataRecords(path, 3, 10, progress);
            Assert.Equal(new ushort[] { 3, 4 }, records.Select(x => x.Second));
            Assert.Equal(RecordBytes.DataRecord(4).DetectorCounts, records[1].DetectorCounts);
            Assert.Equal(new[] { 10.0, 20.0 }, progress.Reports);
            Assert.Empty(await reader.GetRawDataRecords(path, 5, 10));
        }
    }
}
