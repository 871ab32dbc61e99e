// Stand-in for the L200X instrument, a device that is not rebuilt. It answers the commands that the
// library sends, on a pseudo-terminal, with values computed from its own state.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace L200XSimulator
{
    /// <summary>
    /// A new instrument's settings, a clock kept as an offset from the machine's, backgrounds, and
    /// the raw file of its last sample program.
    /// </summary>
    public class Instrument
    {
        #region Fields
        private const string Prompt = "L200x:>";
        private const string SleepingString = "zzz...Press Stop or <Ctrl>C to wake up.";
        private const string TimeFormat = "yyyy/MM/dd HH:mm:ss";
        private const ushort ConfigID = 0x4C49, DcalID = 0xAEEA, TV1ID = 0xC0EF, TV2ID = 0xC0F2, TA1ID = 0xAC0F, TA2ID = 0xACF2,
            CoeffID = 0xCEC0, FactoryBackgroundID = 0xFBAC, UserBackgroundID = 0xBACC, DataID = 0xDADA;

        private static readonly Dictionary<string, (string Name, int Min, int Max)> _numberSettings = new Dictionary<string, (string, int, int)>
        {
            ["OM"] = ("Operating Mode", 0, 1), ["MA"] = ("Measurements per Average", 1, ushort.MaxValue),
            ["SI"] = ("Sample Interval", 1, ushort.MaxValue), ["SB"] = ("Samples per Burst", 1, ushort.MaxValue),
            ["BI"] = ("Burst Interval", 1, ushort.MaxValue), ["ST"] = ("Start Condition", 1, 5), ["SP"] = ("Stop Condition", 1, 7),
        };

        private readonly PseudoTerminal _terminal;
        private readonly object _lock = new object();
        private readonly Random _random = new Random();
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>
        {
            ["SN"] = "2001", ["OM"] = "0", ["ST"] = "1", ["TD"] = "0", ["SP"] = "7", ["PD"] = "0", ["MA"] = "10", ["SI"] = "1",
            ["BI"] = "60", ["SB"] = "10", ["AS"] = "0", ["BIOBLOCK"] = "0", ["STUBE"] = "0", ["SENSORPOWER"] = "0",
            ["SENSORWARM"] = "0", ["Switch"] = "0", ["Endcap"] = "0", ["PATHLENGTH"] = "25",
        };
        private TimeSpan _clockOffset = TimeSpan.Zero;
        private double _supplyVoltage = 12.0;
        private int _depthOffset = 1000;
        private ushort[] _factoryBackground;
        private ushort[] _userBackground;
        private ushort[] _backgroundMean;
        private byte[] _rawFileHeader;
        private readonly List<byte[]> _dataRecords = new List<byte[]>();
        private bool _sampling;
        private string _awaiting;
        #endregion

        #region Constructors
        public Instrument(PseudoTerminal terminal)
        {
            _terminal = terminal;
            _factoryBackground = BackgroundWords();
            _userBackground = BackgroundWords();
        }
        #endregion

        #region Methods/Public
        /// <summary>
        /// Opens a pseudo-terminal, answers on it from a background thread and returns its path.
        /// </summary>
        public static string Start()
        {
            var terminal = new PseudoTerminal();
            new Thread(new Instrument(terminal).Run) { IsBackground = true }.Start();
            return terminal.SlavePath;
        }

        /// <summary>
        /// A line ends at CR and LF is ignored; while sampling each line gets the sleeping string, and
        /// Ctrl-C stops a running sample program at any time.
        /// </summary>
        public void Run()
        {
            var buffer = new byte[256];
            var line = new StringBuilder();
            int count;
            while ((count = _terminal.Read(buffer)) > 0)
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] == 3)
                        StopSampling();
                    else if (buffer[i] == '\r')
                    {
                        OnLine(line.ToString().Trim());
                        line.Clear();
                    }
                    else if (buffer[i] != '\n')
                        line.Append((char)buffer[i]);
                }
        }
        #endregion

        #region Methods/Private
        private DateTime Clock { get { return DateTime.Now + _clockOffset; } }

        private void OnLine(string line)
        {
            lock (_lock)
            {
                if (_sampling)
                {
                    SendLine(SleepingString);
                    return;
                }
                SendLine(line);
                if (_awaiting == "zd")
                {
                    _awaiting = null;
                    if (line == "1")
                    {
                        var reading = DepthReading();
                        SendLine($"Previous offset was {_depthOffset}. New offset is {reading}.");
                        _depthOffset = reading;
                        SendLine("New Depth using corrected offset is 0.00 meters.");
                    }
                    else
                        SendLine("Depth offset not changed.");
                }
                else if (_awaiting == "zs")
                {
                    if (line == "")
                        return;
                    _awaiting = null;
                    if (line.Equals("y", StringComparison.OrdinalIgnoreCase))
                        _userBackground = _backgroundMean;
                }
                else if (!Answer(line))
                    return;
                SendLine(Prompt);
            }
        }

        /// <summary>
        /// Sends the reply lines of one command; false where the prompt must wait.
        /// </summary>
        private bool Answer(string line)
        {
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var command = words.Length > 0 ? words[0].ToUpperInvariant() : "";
            var argument = words.Length > 1 ? words[1].Trim() : "";
            var isNumber = int.TryParse(argument, NumberStyles.None, CultureInfo.InvariantCulture, out var number);
            var isDate = DateTime.TryParseExact(argument, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
            switch (command)
            {
                case "":
                    break;
                case "SC" when isDate:
                    _clockOffset = date - DateTime.Now;
                    SendLine($"Command Data in SC is: {argument}");
                    SendLine($"Current Date/Time: {ClockText()}");
                    break;
                case "DT":
                    SendLine($"Current Time = {ClockText()}");
                    break;
                case "DS":
                    foreach (var pair in _settings)
                        SendLine($"{pair.Key} = {pair.Value}");
                    SendLine($"Current Time = {ClockText()}");
                    SendLine($"Battery = {(int)Math.Round(_supplyVoltage * 100)}");
                    SendLine("Memory = 1023639552 Bytes");
                    SendLine("Firmware = 1.413");
                    break;
                case "VIN":
                    SendLine(_supplyVoltage.ToString("0.00", CultureInfo.InvariantCulture) + " V");
                    break;
                case var name when _numberSettings.ContainsKey(name):
                    var setting = _numberSettings[name];
                    if (!isNumber || number < setting.Min || number > setting.Max)
                        SendLine("Invalid value");
                    else
                    {
                        _settings[name] = number.ToString(CultureInfo.InvariantCulture);
                        var mode = name == "OM" ? (number == 1 ? " (Burst Mode)" : " (Fixed Rate Mode)") : "";
                        SendLine($"New {setting.Name}: {number}{mode}");
                    }
                    break;
                case "TD":
                case "PD":
                    if (!isNumber && !isDate)
                        SendLine("Invalid value");
                    else
                    {
                        _settings[command] = argument;
                        SendLine($"New {(command == "TD" ? "Start" : "Stop")} Condition data = {argument}");
                    }
                    break;
                case "AS" when argument == "1" || argument == "0":
                    _settings["AS"] = argument;
                    SendLine(argument == "1" ? "AutoStart on" : "AutoStart off");
                    break;
                case "PATHLENGTH":
                    if (!isNumber || number < 1 || number > 25)
                        SendLine("ERROR: pathlength must be 1 to 25 mm");
                    else
                    {
                        _settings["PATHLENGTH"] = argument;
                        SendLine($"Pathlength = {number} mm");
                    }
                    break;
                case "BIOBLOCK" when argument.ToLowerInvariant() == "auto" || argument.ToLowerInvariant() == "off":
                    var on = argument.ToLowerInvariant() == "auto";
                    _settings["BIOBLOCK"] = on ? "1" : "0";
                    SendLine(on ? "BioBlock Auto on" : "BioBlock Auto off");
                    break;
                case "ZD":
                    SendLine("Depth Sensor Offset Reset Procedure Started.");
                    Send("Do you wish to reset Depth Sensor offset? (1=yes,0=no): [0] ?");
                    _awaiting = "zd";
                    return false;
                case "XZS":
                    SendRecordText(_userBackground);
                    break;
                case "GX":
                    SendRecordText(SampleWords());
                    break;
                case "ZS":
                    var samples = Enumerable.Range(0, 20).Select(x => BackgroundWords()).ToList();
                    samples.ForEach(SendRecordText);
                    _backgroundMean = Enumerable.Range(0, 59).Select(i => i < 42 ? (ushort)Math.Round(samples.Average(x => x[i])) : samples[19][i]).ToArray();
                    SendLine($"Mean transmitted power {_backgroundMean[36]}, mean laser reference {_backgroundMean[39]}");
                    Send("Save this background? (y/n)");
                    _awaiting = "zs";
                    return false;
                case "GO":
                    SendLine("Starting sampling");
                    _sampling = true;
                    _rawFileHeader = Header();
                    _dataRecords.Clear();
                    new Thread(Sample) { IsBackground = true }.Start();
                    return false;
                case "DUMP":
                    var file = new MemoryStream();
                    file.Write(_rawFileHeader ?? Header());
                    _dataRecords.ForEach(x => file.Write(x));
                    _terminal.Write(file.ToArray());
                    SendLine("[END]");
                    break;
                default:
                    SendLine(_numberSettings.ContainsKey(command) || command == "SC" || command == "AS" || command == "BIOBLOCK"
                        ? "Invalid value" : "Unknown command");
                    break;
            }
            return true;
        }

        /// <summary>
        /// Every SampleInterval seconds: one data record appended to the raw file, then the
        /// sleeping string.
        /// </summary>
        private void Sample()
        {
            var interval = TimeSpan.FromSeconds(int.Parse(_settings["SI"], CultureInfo.InvariantCulture));
            for (var next = DateTime.Now + interval; ; next += interval)
            {
                while (DateTime.Now < next && _sampling)
                    Thread.Sleep(20);
                lock (_lock)
                {
                    if (!_sampling)
                        return;
                    _dataRecords.Add(Record(DataID, SampleWords()));
                    SendLine(SleepingString);
                }
            }
        }

        private void StopSampling()
        {
            lock (_lock)
            {
                if (!_sampling)
                    return;
                _sampling = false;
                SendLine("Sampling stopped");
                SendLine(Prompt);
            }
        }

        #region Records
        /// <summary>
        /// The 59 words of a record: 36 rings, then transmitted power, supply, analog 1, laser
        /// reference, depth, temperature, the six date fields, analog 2, mean diameter,
        /// concentration (or pathlength in a background), humidity, accelerometers, pressure words,
        /// ambient light, analog 3.
        /// </summary>
        private ushort[] Words(IEnumerable<double> rings, double transmitted, double reference, double meanDiameter, double slot50)
        {
            var clock = Clock;
            var other = new double[] { transmitted, _supplyVoltage * 100, 0, reference, 1000 + DepthReading() - _depthOffset,
                25000 + _random.Next(-20, 20), clock.Year, clock.Month, clock.Day, clock.Hour, clock.Minute, clock.Second, 0,
                meanDiameter, slot50, 40, 2048, 2048, 3000, 0, 23200, 0, 0 };
            return rings.Concat(other).Select(x => (ushort)Math.Round(x)).ToArray();
        }

        private ushort[] BackgroundWords()
        {
            var rings = Enumerable.Range(0, 36).Select(k => 40.0 + 3 * k + _random.Next(0, 10));
            return Words(rings, 1100 + _random.Next(-5, 5), 1120 + _random.Next(-5, 5), 0, int.Parse(_settings["PATHLENGTH"]) * 100);
        }

        /// <summary>
        /// The user background plus a smooth random particle signal; the transmitted power drops
        /// with that signal.
        /// </summary>
        private ushort[] SampleWords()
        {
            double amplitude = _random.Next(50, 400), centre = _random.Next(5, 30), width = _random.Next(3, 7);
            var signal = Enumerable.Range(0, 36).Select(k => amplitude * Math.Exp(-Math.Pow((k - centre) / width, 2))).ToArray();
            var rings = signal.Select((x, k) => x + _userBackground[k]);
            var transmitted = _userBackground[36] * Math.Exp(-signal.Sum() / 20000);
            return Words(rings, transmitted, _userBackground[39] + _random.Next(-5, 5), 20 + 30 * centre, signal.Sum() / 10);
        }

        private int DepthReading() { return 1010 + _random.Next(0, 5); }

        /// <summary>
        /// The nine header records of a raw file, from the current settings.
        /// </summary>
        private byte[] Header()
        {
            var config = new byte[120];
            Encoding.ASCII.GetBytes($"LI200X {_settings["SN"]}\r\n").CopyTo(config, 0);
            var words = new[] { ushort.Parse(_settings["SN"]), (ushort)1413, (ushort)0, (ushort)40000, (ushort)2500,
                (ushort)(int.Parse(_settings["PATHLENGTH"]) * 100) };
            PutWords(config, 20, words);
            config[32] = (byte)(_settings["BIOBLOCK"] == "1" ? 1 : 0);
            config[33] = (byte)(_settings["STUBE"] == "1" ? 1 : 0);
            PutWords(config, 34, 0, ushort.Parse(_settings["Endcap"]), ushort.Parse(_settings["ST"]));
            Encoding.ASCII.GetBytes(_settings["TD"]).CopyTo(config, 40);
            PutWords(config, 60, ushort.Parse(_settings["SP"]));
            Encoding.ASCII.GetBytes(_settings["PD"]).CopyTo(config, 62);
            PutWords(config, 82, ushort.Parse(_settings["MA"]), ushort.Parse(_settings["SI"]), ushort.Parse(_settings["OM"]),
                ushort.Parse(_settings["SB"]), ushort.Parse(_settings["BI"]));
            var dcal = Enumerable.Range(0, 37).Select(k => (ushort)(k == 0 ? 1000 : 1000 + 40 * k)).ToArray();
            var tv = Enumerable.Range(0, 36).Select(k => 3000f / (k + 1)).ToArray();
            var ta = Enumerable.Range(0, 36).Select(k => 0.5f * k).ToArray();
            var coefficients = new[] { 0.0064f, -148.6f, 0.01f, -10, 0.007166f, 0, 0.001125f, 0.000235f, 8.5e-8f, 1, 0, 0.001f, -5,
                0.1f, 0.1f, 0.000704f, 0.000735f };
            return new[] { config, Record(DcalID, dcal), Record(TV1ID, tv.Take(29)), Record(TV2ID, tv.Skip(29)),
                Record(TA1ID, ta.Take(29)), Record(TA2ID, ta.Skip(29)), Record(CoeffID, coefficients),
                Record(FactoryBackgroundID, _factoryBackground), Record(UserBackgroundID, _userBackground) }
                .SelectMany(x => x).ToArray();
        }

        private static byte[] Record(ushort id, IEnumerable<ushort> words)
        {
            var record = new byte[120];
            PutWords(record, 0, new[] { id }.Concat(words).ToArray());
            return record;
        }

        private static byte[] Record(ushort id, IEnumerable<float> floats)
        {
            var record = new byte[120];
            PutWords(record, 0, id);
            var values = floats.ToArray();
            for (int i = 0; i < values.Length; i++)
                BinaryPrimitives.WriteSingleBigEndian(record.AsSpan(2 + 4 * i), values[i]);
            return record;
        }

        private static void PutWords(byte[] record, int offset, params ushort[] words)
        {
            for (int i = 0; i < words.Length; i++)
                BinaryPrimitives.WriteUInt16BigEndian(record.AsSpan(offset + 2 * i), words[i]);
        }
        #endregion

        #region Output
        private string ClockText() { return Clock.ToString(TimeFormat, CultureInfo.InvariantCulture); }

        private void SendRecordText(ushort[] words)
        {
            SendLine("{");
            foreach (var word in words)
                SendLine(word.ToString(CultureInfo.InvariantCulture));
            SendLine("}");
        }

        private void SendLine(string text) { Send(text + "\r\n"); }

        private void Send(string text)
        {
            lock (_lock)
                _terminal.Write(Encoding.ASCII.GetBytes(text));
        }
        #endregion
        #endregion
    }
}
