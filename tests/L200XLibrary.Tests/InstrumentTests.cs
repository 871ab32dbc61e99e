/*
 * Drives the library end to end against an instrument that Instrument.Start runs in-process on a
 * port path. Connections come from ConnectionRepository, text and binary commands go through
 * CommandSender, and settings are written with InstrumentProgrammer and read back with
 * InstrumentStatusReader. All tests share that one instrument and the static
 * L200XConfigurationSettings, so the collection runs without parallelism and the constructor
 * resets the port settings before each test. Some tests put the sample interval or the clock back
 * before closing, because later tests read what the instrument holds. One test swaps in a
 * connection that never echoes, to check the failure paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using L200XLibrary.Implementations;
using L200XLibrary.Interfaces;
using L200XLibrary.Models;
using L200XSimulator;
using Xunit;

namespace L200XLibrary.Tests
{
    /// <summary>
    /// Tests in this collection share the one fixture and never run in parallel, because they all
    /// drive the same port and change static settings.
    /// </summary>
    [CollectionDefinition("Instrument", DisableParallelization = true)]
    public class InstrumentCollection : ICollectionFixture<InstrumentFixture> { }

    /// <summary>
    /// The instrument stand-in, started once in-process for the collection.
    /// </summary>
    public class InstrumentFixture
    {
        /// <summary>
        /// Instrument.Start returns the port path that every test connects to.
        /// </summary>
        public string PortPath { get; } = Instrument.Start();
    }

    /// <summary>
    /// Finds, programs and reads the instrument stand-in through the library's classes, as a
    /// caller joins them.
    /// </summary>
    [Collection("Instrument")]
    public class InstrumentTests
    {
        private readonly string _portPath;
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own CommandSender over
        /// its own parser.
        /// </summary>
        private readonly CommandSender _commandSender = new CommandSender(new DataRecordParser());

        public InstrumentTests(InstrumentFixture fixture)
        {
            _portPath = fixture.PortPath;
            // Turning auto search off makes Initialize open UserSetCom directly. Both settings are
            // set again here because FindsOpensAndClosesTheInstrument changes them.
            L200XConfigurationSettings.AutoSearch = false;
            L200XConfigurationSettings.UserSetCom = _portPath;
        }

        private IInstrumentConnection Connect()
        {
            // Adds one connection to an empty repository, so it sits at index 0, then opens it.
            // Each test that uses this helper closes the connection itself.
            var repository = new ConnectionRepository();
            repository.Add();
            var connection = repository.Get(0);
            connection.Initialize();
            Assert.Equal(ConnectionStatus.Open, connection.Status);
            return connection;
        }

        [Fact]
        public void FindsOpensAndClosesTheInstrument()
        {
            var repository = new ConnectionRepository();
            repository.Add();
            var connection = repository.Get(0);
            var statuses = new List<ConnectionStatus>();
            // Records the status at each change, showing that Initialize passes through
            // Initializing before reaching Open.
            connection.StatusChanged += (sender, e) => statuses.Add(((IInstrumentConnection)sender).Status);

            connection.Initialize();
            Assert.Equal(new[] { ConnectionStatus.Initializing, ConnectionStatus.Open }, statuses);
            Assert.Equal(_portPath, connection.GetName());
            connection.Close();
            Assert.Equal(ConnectionStatus.Closed, connection.Status);
            Assert.Equal("", connection.GetName());

            // With auto search on, the last used port is found and opened.
            L200XConfigurationSettings.AutoSearch = true;
            L200XConfigurationSettings.LastComPort = _portPath;
            connection.Initialize();
            Assert.Equal(ConnectionStatus.Open, connection.Status);
            connection.Close();

            L200XConfigurationSettings.AutoSearch = false;
            // An unknown port leaves the connection Closed rather than throwing.
            L200XConfigurationSettings.UserSetCom = "/dev/no-such-port";
            connection.Initialize();
            Assert.Equal(ConnectionStatus.Closed, connection.Status);
            repository.Remove(0);
        }

        [Fact]
        public void SendReturnsTheReplyLinesWithoutEchoOrPrompt()
        {
            var connection = Connect();
            Assert.True(_commandSender.GetPrompt(connection));
            // Each reply line keeps its trailing carriage return. The echoed command and the
            // prompt are left out, and an unknown command comes back as an ordinary reply line.
            Assert.Equal(new[] { "12.00 V\r" }, _commandSender.Send(connection, "vin"));
            Assert.Equal(new[] { "Unknown command\r" }, _commandSender.Send(connection, "nonsense"));
            connection.Close();
        }

        [Fact]
        public void AnInstrumentThatNeitherEchoesNorRepliesFailsEachCommand()
        {
            var connection = new SilentConnection();
            var programmer = new InstrumentProgrammer(_commandSender);
            var reader = new InstrumentStatusReader(_commandSender, new DataRecordParser());
            // When an empty line arrives where the echo should be, the binary command throws. Each
            // programmer call returns false and each reader call returns a default value.
            Assert.Equal("Command echo was not found.", Assert.Throws<Exception>(() => _commandSender.SendBinaryResponseCommand(connection, "dump")).Message);
            Assert.False(programmer.RunSampleProgram(connection));
            Assert.False(programmer.SetSamplingMode(connection, SamplingModeType.Burst));
            Assert.False(programmer.SetStartConditionDate(connection, DateTime.Now));
            Assert.False(programmer.SetAutoStart(connection, true));
            Assert.False(programmer.SetPathlength(connection, 10));
            Assert.False(programmer.SetBioBlock(connection, true));
            Assert.Equal(default(DateTime), reader.GetTime(connection));
            Assert.Equal(0, reader.GetSupplyVoltage(connection));
        }

        /// <summary>
        /// A line that answers every write with an empty line and the prompt.
        /// </summary>
        private class SilentConnection : IInstrumentConnection
        {
            /// <summary>
            /// Holds the lines queued by Write for ReadLine. Dequeue throws if ReadLine is called
            /// with nothing queued.
            /// </summary>
            private readonly Queue<string> _lines = new Queue<string>();
            /// <summary>
            /// Handlers are discarded, so no status change is ever raised.
            /// </summary>
            public event EventHandler StatusChanged { add { } remove { } }
            public ConnectionStatus Status { get { return ConnectionStatus.Open; } }
            public void Initialize() { }
            public int Read(byte[] buffer, int offset, int numBytesToRead) { return 0; }
            public string ReadLine() { return _lines.Dequeue(); }
            /// <summary>
            /// Each text write queues an empty line in place of the echo, then the prompt line.
            /// </summary>
            public void Write(string str) { _lines.Enqueue("\r"); _lines.Enqueue(L200XConfigurationSettings.CommandPrompt + "\r"); }
            public void Write(byte[] bytes) { }
            public string GetName() { return ""; }
            public void Close() { }
            public void SampleProgramIsRunning(bool isRunning) { }
        }

        [Fact]
        public async System.Threading.Tasks.Task DumpReturnsTheStoredRawFile()
        {
            var connection = Connect();
            var programmer = new InstrumentProgrammer(_commandSender);
            Assert.True(programmer.SetSampleAverage(connection, 32));
            Assert.True(programmer.RunSampleProgram(connection));
            // Lets the sample program run for 1.5 s so that a data record is stored. Initialize
            // then brings the instrument back to the prompt before the dump.
            Thread.Sleep(1500);
            connection.Initialize();

            var bytes = _commandSender.SendBinaryResponseCommand(connection, "dump");
            var path = RecordBytes.TempPath("dump.RBN");
            // The file is first filled with 1000 more zero bytes than the dump, so the equality
            // check below also shows that WriteBytes leaves no old bytes past the end.
            File.WriteAllBytes(path, new byte[bytes.Length + 1000]);
            new RawBinaryFileWriter().WriteBytes(path, bytes);
            Assert.Equal(bytes, File.ReadAllBytes(path));
            var parser = new DataRecordParser();
            // Configuration record, user background and first data record are read in that order
            // from one stream.
            using (var stream = File.OpenRead(path))
            {
                Assert.Equal(32, parser.GetConfigurationRecord(stream).MeasurementsPerAverage);
                Assert.NotNull(parser.GetUserBackgroundRecord(stream));
                // The record was just logged, so its year is expected to be the current year.
                Assert.Equal(DateTime.Now.Year, (await parser.GetRawDataRecord(stream)).Year);
            }
            // The dump is expected to be a whole number of 120-byte blocks.
            Assert.Equal(0, bytes.Length % 120);
            connection.Close();
        }

        [Fact]
        public void TakesAndSavesABackground()
        {
            var connection = Connect();
            var records = new List<L200XBackgroundScatterModel>();
            List<string> summary = null;
            // Takes 20 background measurements. Each record goes to the first callback and the
            // summary lines go to the second.
            _commandSender.SendBackgroundCommand(connection, 20, records.Add, x => summary = x);
            Assert.Equal(20, records.Count);
            Assert.Equal(2500, records[19].EffectivePathlength);
            Assert.Contains(summary, x => x.Contains("Mean transmitted power"));

            // Answering y stores the new background. GetUserBackground then reads it back as
            // roughly the average of the 20 records.
            connection.Write("y\r");
            var saved = new InstrumentStatusReader(_commandSender, new DataRecordParser()).GetUserBackground(connection);
            Assert.InRange(saved.TransmittedPower, records.Average(x => x.TransmittedPower) - 1, records.Average(x => x.TransmittedPower) + 1);
            // Precision 0 compares the mean detector count rounded to a whole number.
            Assert.Equal(records.Select(x => x.DetectorCounts[5]).Average(), saved.DetectorCounts[5], 0);
            connection.Close();
        }

        [Fact]
        public void ProgramsTheSamplingSchedule()
        {
            var connection = Connect();
            var programmer = new InstrumentProgrammer(_commandSender);
            var reader = new InstrumentStatusReader(_commandSender, new DataRecordParser());
            var start = new DateTime(2027, 1, 2, 3, 4, 5);

            // Each setter returns true, and GetStatus then reads every value back.
            Assert.True(programmer.SetSamplingMode(connection, SamplingModeType.Burst));
            Assert.True(programmer.SetSampleAverage(connection, 20));
            Assert.True(programmer.SetSampleInterval(connection, 5));
            Assert.True(programmer.SetSamplesPerBurst(connection, 7));
            Assert.True(programmer.SetBurstInterval(connection, 600));
            Assert.True(programmer.SetStartCondition(connection, StartConditionType.Time));
            Assert.True(programmer.SetStartConditionDate(connection, start));
            Assert.True(programmer.SetStopCondition(connection, StopConditionType.SampleNumber));
            Assert.True(programmer.SetStopConditionData(connection, 300));
            Assert.True(programmer.SetAutoStart(connection, true));
            Assert.True(programmer.SetPathlength(connection, 10));
            Assert.True(programmer.SetBioBlock(connection, true));
            var status = reader.GetStatus(connection);
            Assert.Equal(SamplingModeType.Burst, status.SampleMode);
            Assert.Equal(new ushort[] { 20, 5, 7, 600 }, new[] { status.MeasurementsPerAverage, status.SampleInterval, status.SamplesPerBurst, status.BurstInterval });
            Assert.Equal(StartConditionType.Time, status.StartCondition);
            // Start and stop dates come back as text in year/month/day hour:minute:second form.
            Assert.Equal("2027/01/02 03:04:05", status.StartConditionData);
            Assert.Equal(StopConditionType.SampleNumber, status.StopCondition);
            Assert.Equal("300", status.StopConditionData);
            Assert.True(status.AutoStart && status.BioBlock);
            Assert.Equal(10, status.EffectivePathlength_mm);

            // Switches to a numeric start value and a stop date, then returns to fixed-rate,
            // pathlength 25 and a 1 s interval, and leaves those on the instrument for the other
            // tests.
            Assert.True(programmer.SetStartConditionData(connection, 0));
            Assert.True(programmer.SetStopConditionDate(connection, start));
            Assert.True(programmer.SetAutoStart(connection, false));
            Assert.True(programmer.SetBioBlock(connection, false));
            Assert.True(programmer.SetSamplingMode(connection, SamplingModeType.FixedRate));
            Assert.True(programmer.SetPathlength(connection, 25));
            Assert.True(programmer.SetSampleInterval(connection, 1));
            status = reader.GetStatus(connection);
            Assert.Equal(("0", "2027/01/02 03:04:05", false, false), (status.StartConditionData, status.StopConditionData, status.AutoStart, status.BioBlock));
            Assert.True(programmer.SetZeroDepth(connection));

            // Each of these makes the setter return false: undefined or out-of-range enum values,
            // zero counts and intervals, a negative start value, pathlengths of 0 and 26, and null
            // dates.
            Assert.False(programmer.SetSamplingMode(connection, SamplingModeType.Undefined));
            Assert.False(programmer.SetSamplingMode(connection, (SamplingModeType)5));
            Assert.False(programmer.SetStartCondition(connection, StartConditionType.Undefined));
            Assert.False(programmer.SetStopCondition(connection, (StopConditionType)0));
            Assert.False(programmer.SetSampleAverage(connection, 0));
            Assert.False(programmer.SetSampleInterval(connection, 0));
            Assert.False(programmer.SetSamplesPerBurst(connection, 0));
            Assert.False(programmer.SetBurstInterval(connection, 0));
            Assert.False(programmer.SetStartConditionData(connection, -1));
            Assert.False(programmer.SetPathlength(connection, 0));
            Assert.False(programmer.SetPathlength(connection, 26));
            Assert.False(programmer.SetStartConditionDate(connection, null));
            Assert.False(programmer.SetStopConditionDate(connection, null));
            connection.Close();
        }

        [Fact]
        public void RunsTheSampleProgramAndWakesTheInstrument()
        {
            var connection = Connect();
            var programmer = new InstrumentProgrammer(_commandSender);
            Assert.True(programmer.SetSampleInterval(connection, 5));
            Assert.True(programmer.RunSampleProgram(connection));
            // Running the program changes the connection status, and Initialize wakes the
            // instrument back to Open. The interval is then set back to 1 s.
            Assert.Equal(ConnectionStatus.SampleProgramRunning, connection.Status);
            Thread.Sleep(1000);
            connection.Initialize();
            Assert.Equal(ConnectionStatus.Open, connection.Status);
            Assert.True(programmer.SetSampleInterval(connection, 1));
            connection.Close();
        }

        [Fact]
        public void ReadsStatusClockAndSupplyVoltage()
        {
            var culture = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma. The checks below therefore show that
            // the voltage and firmware replies are parsed independently of the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var connection = Connect();
            var reader = new InstrumentStatusReader(_commandSender, new DataRecordParser());
            var clock = new DateTime(2030, 6, 7, 8, 9, 10);
            Assert.True(new InstrumentProgrammer(_commandSender).SetClock(connection, clock));
            // The clock read back may fall up to a second after the time just set.
            Assert.InRange(reader.GetTime(connection), clock, clock.AddSeconds(1));

            var status = reader.GetStatus(connection);
            Assert.Equal(2001, status.SerialNumber);
            Assert.Equal(1.413, status.FirmwareVersionDouble);
            Assert.Equal(12.0, status.SupplyVoltage_volts);
            Assert.Equal(1023639552UL, status.AvailibleMemory);
            Assert.InRange(status.CurrentTime, clock, clock.AddSeconds(2));
            Assert.Equal(12.0, reader.GetSupplyVoltage(connection));
            // Sets the instrument clock back to the present and restores the original culture.
            new InstrumentProgrammer(_commandSender).SetClock(connection, DateTime.Now);
            connection.Close();
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void ReadsTheStoredUserBackgroundAndItsDate()
        {
            var connection = Connect();
            var reader = new InstrumentStatusReader(_commandSender, new DataRecordParser());
            var background = reader.GetUserBackground(connection);
            Assert.Equal(2500, background.EffectivePathlength);
            Assert.InRange(background.TransmittedPower, 1090, 1110);
            // The stored background's own date fields agree with GetUserBackgroundDate, and
            // neither is the default date.
            Assert.Equal(background.ToDateTime(), reader.GetUserBackgroundDate(connection));
            Assert.NotEqual(default(DateTime), background.ToDateTime());
            connection.Close();
        }
    }
}
