/*
 * Runs one session against the instrument on the port named by the first argument. It connects,
 * reads status, programs the clock and sampling, and starts a sample program. It then waits three
 * seconds, initializes again, saves the "dump" reply as a .RBN file, converts it with
 * RawFileProcessor and reads back the first record of two CSV outputs. One DataRecordParser is
 * shared by the command sender, the status reader and the raw file reader.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using L200XLibrary;
using L200XLibrary.Implementations;
using L200XLibrary.Models;

namespace L200XExample
{
    /// <summary>
    /// Joins the library as a caller does: connect, read, program, sample, fetch the raw file,
    /// process it. Arguments: the instrument's port path and an output base name.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            // Fewer than two arguments throw IndexOutOfRangeException here, before any setting is
            // changed.
            string portPath = args[0], outputBase = args[1];
            // Both settings are static and are set before the repository adds or initializes any
            // connection.
            L200XConfigurationSettings.AutoSearch = false;
            L200XConfigurationSettings.UserSetCom = portPath;
            var repository = new ConnectionRepository();
            repository.Add();
            var connection = repository.Get(0);
            connection.Initialize();
            Console.WriteLine($"Status: {connection.Status}, port: {connection.GetName()}");

            var parser = new DataRecordParser();
            var commandSender = new CommandSender(parser);
            var statusReader = new InstrumentStatusReader(commandSender, parser);
            var status = statusReader.GetStatus(connection);
            Console.WriteLine($"Serial number: {status.SerialNumber}, firmware: {status.FirmwareVersionDouble}, supply: {status.SupplyVoltage_volts} V");
            Console.WriteLine($"Time: {statusReader.GetTime(connection)}, supply voltage: {statusReader.GetSupplyVoltage(connection)} V");

            var programmer = new InstrumentProgrammer(commandSender);
            Console.WriteLine($"SetClock: {programmer.SetClock(connection, DateTime.Now)}");
            Console.WriteLine($"SetSamplingMode: {programmer.SetSamplingMode(connection, SamplingModeType.FixedRate)}");
            Console.WriteLine($"SetSampleAverage: {programmer.SetSampleAverage(connection, 10)}");
            Console.WriteLine($"SetSampleInterval: {programmer.SetSampleInterval(connection, 1)}");
            Console.WriteLine($"SetAutoStart: {programmer.SetAutoStart(connection, false)}");

            Console.WriteLine($"RunSampleProgram: {programmer.RunSampleProgram(connection)}, status: {connection.Status}");
            // Blocks the thread for three seconds while the sample program runs; Initialize is
            // then called again on the same connection, and the printed status shows the outcome.
            Thread.Sleep(3000);
            connection.Initialize();
            Console.WriteLine($"Woken, status: {connection.Status}");

            var rawFile = outputBase + ".RBN";
            // The bytes of the "dump" reply are written to the file unchanged, and that file is
            // the source for the processing step below.
            new RawBinaryFileWriter().WriteBytes(rawFile, commandSender.SendBinaryResponseCommand(connection, "dump"));
            Console.WriteLine($"Raw file: {rawFile}");

            var processor = new RawFileProcessor(new RawBinaryFileReader(parser), new TextFileWriter(), new ScatterProcessor(), new DataRecordProcessor());
            // A console program has no synchronization context for Progress<double> to capture, so
            // its callbacks run on the thread pool and the percentage lines may interleave with or
            // follow later output.
            await processor.ProcessFile(new FileProcConfig
            {
                SourceFilePath = rawFile, OutputFilePathAndBaseName = outputBase, SphericalInversion = true, IrregularShapeInversion = true,
                StartingIndex = 0, EndingIndex = -1, DataRecordBufferLength = 100,
                PercentageComplete = new Progress<double>(x => Console.WriteLine($"Processed: {x:0}%"))
            });
            // These names are built from the base name, not returned by the processor, so they
            // print whether or not the files were made.
            foreach (var path in new[] { outputBase + ".csv", outputBase + "_rs.csv", outputBase + ".rtx" })
                Console.WriteLine($"Output: {path}");
            foreach (var path in new[] { outputBase + ".csv", outputBase + "_rs.csv" })
            {
                // Only the first record is read; indexing [0] throws if the file yields no
                // records.
                var first = new TextFileReader().ReadProcessedDataRecords(path, 0, 1)[0];
                Console.WriteLine($"{Path.GetFileName(path)} first record: transmission {first.OpticalTranmsision}, total {first.TotalConcentration}, mean size {first.MeanDiameter} um");
            }

            connection.Close();
            Console.WriteLine($"Status: {connection.Status}");
        }
    }
}
