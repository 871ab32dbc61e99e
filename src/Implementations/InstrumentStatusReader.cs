/*
 * Queries an instrument console for status, clock, stored user background and supply voltage by
 * sending short text commands through the command sender and parsing the returned lines. Status
 * output is read as key=value lines, and the clock and voltage come from the first reply line. The
 * background comes from the lines between braces, which go to the record parser. Parse failures
 * give zero, Undefined or a default DateTime instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using L200XLibrary.Interfaces;
using L200XLibrary.Models;

namespace L200XLibrary.Implementations {
    public class InstrumentStatusReader : IInstrumentStatusReader {
        #region Fields
        private ICommandSender _commandSender;
        private IDataRecordParser _dataRecordParser;
        #endregion

        #region Constructors
        public InstrumentStatusReader(ICommandSender commandSender, IDataRecordParser dataRecordParser) {
            _commandSender = commandSender;
            _dataRecordParser = dataRecordParser;
        }
        #endregion

        #region Methods/Public
        public L200XStatusModel GetStatus(IInstrumentConnection connection) {
            var response = _commandSender.Send(connection, "ds 1");
            return ParseDSCommandOutput(response);
        }

        /// <summary>
        /// Takes the part after the first '=' on the first reply line, trims it and keeps the first
        /// 19 characters for an exact parse with TimeFormat. Fewer than 19 characters make
        /// Substring throw, while a failed parse or a reply without '=' returns default(DateTime).
        /// </summary>
        public DateTime GetTime(IInstrumentConnection connection) {
            var response = _commandSender.Send(connection, "dt");
            var time = new DateTime();
            var timeString = (response.FirstOrDefault() ?? "").Split('=');
            if (timeString.Length > 1)
                DateTime.TryParseExact(timeString[1].Trim().Substring(0, 19), L200XConfigurationSettings.TimeFormat, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out time);
            return time;
        }

        public DateTime GetUserBackgroundDate(IInstrumentConnection connection) {
            return GetUserBackground(connection).ToDateTime();
        }
        /// <summary>
        /// Concatenates, without separators, the lines strictly between the first line containing
        /// "{" and the first containing "}", leaving out the brace lines themselves.
        /// </summary>
        public L200XBackgroundScatterModel GetUserBackground(IInstrumentConnection connection) {
            var response = _commandSender.Send(connection, "xzs");
            var i1 = response.FindIndex(x => x.Contains("{"));
            var i2 = response.FindIndex(x => x.Contains("}"));
            var strRecord = string.Concat(new List<string>(response.Skip(i1 + 1).Take(i2 - i1 - 1)));
            return _dataRecordParser.ParseBackgroundRecord(strRecord);
        }

        /// <summary>
        /// Parses the first space-separated token of the first reply line with the invariant
        /// culture, so an empty or unparsable reply gives 0.
        /// </summary>
        public double GetSupplyVoltage(IInstrumentConnection connection) {
            var response = _commandSender.Send(connection, "vin");
            var voltage = 0.0;
            var voltages = (response.FirstOrDefault() ?? "").Split(' ');
            if (voltages.Length > 0) double.TryParse(voltages[0], CultureInfo.InvariantCulture, out voltage);
            return voltage;
        }
        #endregion

        #region Methods/Private
        /// <summary>
        /// Keys are trimmed and then matched case-sensitively. Lines without '=' or with an unknown
        /// key are skipped, and fields whose key never appears keep the model's defaults. Splitting
        /// on every '=' means only the text between the first and second '=' is used as the value.
        /// </summary>
        private L200XStatusModel ParseDSCommandOutput(List<string> response) {
            var model = new L200XStatusModel();
            foreach (var line in response) {
                if (line.Contains('=')) {
                    var lineArray = line.Split('=');
                    if (lineArray.Length > 1)
                        switch (lineArray[0].Trim()) {
                            // int and ushort TryParse accept surrounding white space, so numeric
                            // values are not trimmed first.
                            case "SN": model.SerialNumber = int.TryParse(lineArray[1], out var tInt) ? tInt : 0; break;
                            // Enum fields fall back to Undefined when parsing fails.
                            case "OM": model.SampleMode = int.TryParse(lineArray[1], out tInt) ? (SamplingModeType)tInt : SamplingModeType.Undefined; break;
                            case "ST": model.StartCondition = int.TryParse(lineArray[1], out tInt) ? (StartConditionType)tInt : StartConditionType.Undefined; break;
                            case "TD": model.StartConditionData = lineArray[1].Trim(); break;
                            case "SP": model.StopCondition = int.TryParse(lineArray[1], out tInt) ? (StopConditionType)tInt : StopConditionType.Undefined; break;
                            case "PD": model.StopConditionData = lineArray[1].Trim(); break;
                            case "MA": model.MeasurementsPerAverage = ushort.TryParse(lineArray[1], out var tshort) ? tshort : (ushort)0; break;
                            case "SI": model.SampleInterval = ushort.TryParse(lineArray[1], out tshort) ? tshort : (ushort)0; break;
                            case "BI": model.BurstInterval = ushort.TryParse(lineArray[1], out tshort) ? tshort : (ushort)0; break;
                            case "SB": model.SamplesPerBurst = ushort.TryParse(lineArray[1], out tshort) ? tshort : (ushort)0; break;
                            // Flags are true whenever the value contains a 1 anywhere, so "10" and
                            // "01" also count as true.
                            case "AS": model.AutoStart = lineArray[1].Contains("1"); break;
                            case "BIOBLOCK": model.BioBlock = lineArray[1].Contains("1"); break;
                            case "STUBE": model.SettlingColumn = lineArray[1].Contains("1"); break;
                            case "SENSORPOWER": model.ExternalSensorPowerEnabled = lineArray[1].Contains("1"); break;
                            case "SENSORWARM": model.ExternalSensorWarmup = ushort.TryParse(lineArray[1], out tshort) ? tshort : (ushort)0; break;
                            case "Current Time":
                                var dt = new DateTime();
                                DateTime.TryParseExact(lineArray[1].Trim(), L200XConfigurationSettings.TimeFormat, CultureInfo.InvariantCulture, 
                                    DateTimeStyles.None, out dt);
                                model.CurrentTime = dt;
                                break;
                            case "Battery": model.SupplyVoltage = ushort.TryParse(lineArray[1], out tshort) ? tshort : (ushort)0; break;
                            case "Switch": model.ExternalSwitch = lineArray[1].Contains("1"); break;
                            // Takes the first run of digits in the value, so units or text around
                            // the number are ignored; a value with no digits gives 0.
                            case "Memory": model.AvailibleMemory = ulong.TryParse(Regex.Match(lineArray[1], @"\d+").Value, out var tLong) ? tLong : 0; break;
                            case "Endcap": model.EndcapConfiguration = int.TryParse(lineArray[1], out tInt) ? (EndcapConfigurationType)tInt : EndcapConfigurationType.Undefined; break;
                            case "PATHLENGTH": model.EffectivePathlength_mm = double.TryParse(lineArray[1], CultureInfo.InvariantCulture, out var tDouble) ? tDouble : 0; break;
                            case "Firmware": model.FirmwareVersionDouble = double.TryParse(lineArray[1], CultureInfo.InvariantCulture, out tDouble) ? tDouble : 0; break;
                            default: break;
                        }
                }
            }
            return model;
        }
        #endregion
    }
}
