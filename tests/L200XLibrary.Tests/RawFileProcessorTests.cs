/*
 * Runs RawFileProcessor over a four-record raw file and checks the .rtx file and the two CSV
 * files. It then reruns with an index range, an alternate background and a cancelled token.
 * Transmission recomputes optical transmission with ScatterProcessor and formats it like the CSV
 * text, so column 59 of each CSV row can be compared as strings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using L200XLibrary.Implementations;
using L200XLibrary.Models;
using Xunit;

namespace L200XLibrary.Tests
{
    public class RawFileProcessorTests
    {
        private static string Transmission(L200XRawDataModel record, L200XBackgroundScatterModel background)
        {
            // Uses three decimals in the invariant culture to match the text written to the CSV
            // files.
            return new ScatterProcessor().ComputeOpticalTransmission(record, background).ToString("0.000", CultureInfo.InvariantCulture);
        }

        [Fact]
        public async Task ProcessesARawFileIntoRtxAndBothCsvFiles()
        {
            var records = Enumerable.Range(0, 4).Select(RecordBytes.DataRecord).ToArray();
            var source = RecordBytes.TempPath("run.RBN");
            RecordBytes.WriteRawFile(source, records);
            var output = Path.Combine(Path.GetDirectoryName(source), "run");
            var processor = new RawFileProcessor(new RawBinaryFileReader(new DataRecordParser()), new TextFileWriter(), new ScatterProcessor(), new DataRecordProcessor());
            var progress = new RecordBytes.Progress();
            var options = new FileProcConfig { SourceFilePath = source, OutputFilePathAndBaseName = output, SphericalInversion = true,
                IrregularShapeInversion = true, StartingIndex = 0, EndingIndex = -1, DataRecordBufferLength = 3, PercentageComplete = progress };

            await processor.ProcessFile(options);
            var rtx = File.ReadAllLines(output + ".rtx").Select(x => x.Split(", ")).ToArray();
            Assert.Equal(4, rtx.Length);
            Assert.Equal(records[2].DetectorCounts.Select(x => x.ToString()), rtx[2].Take(36));
            Assert.Equal(new[] { "902", "3", "4" }, new[] { rtx[2][36], rtx[2][50], rtx[2][58] });
            var userBackground = new RawBinaryFileReader(new DataRecordParser()).GetUserBackground(source);
            foreach (var csv in new[] { output + ".csv", output + "_rs.csv" })
            {
                var lines = File.ReadAllLines(csv).Select(x => x.Split(", ")).ToArray();
                Assert.Equal(4, lines.Length);
                Assert.All(lines, x => Assert.Equal(61, x.Length));
                Assert.Equal(records.Select(x => Transmission(x, userBackground)), lines.Select(x => x[59]));
            }
            // The two CSV files are not copies: their second rows differ.
            Assert.NotEqual(File.ReadAllLines(output + ".csv")[1], File.ReadAllLines(output + "_rs.csv")[1]);
            Assert.Equal(new[] { 75.0, 100.0 }, progress.Reports);

            options.StartingIndex = 1;
            options.EndingIndex = 3;
            // Only records 1 and 2 come out, so EndingIndex is exclusive. Column 59 now uses the
            // alternate background instead of the file's user background.
            options.AlternateBackground = RecordBytes.Scatter(30, 1200, 1000);
            await processor.ProcessFile(options);
            var alternate = File.ReadAllLines(output + "_rs.csv").Select(x => x.Split(", ")).ToArray();
            Assert.Equal(records.Skip(1).Take(2).Select(x => Transmission(x, options.AlternateBackground)), alternate.Select(x => x[59]));
            Assert.Equal(2, File.ReadAllLines(output + ".rtx").Length);

            // A token that is already cancelled makes ProcessFile throw
            // OperationCanceledException.
            options.CancelToken = new CancellationToken(true);
            await Assert.ThrowsAsync<OperationCanceledException>(() => processor.ProcessFile(options));
        }
    }
}
