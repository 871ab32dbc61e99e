/*
 * Turns each sampling-schedule setting into a short text command, sends it through the injected
 * ICommandSender, and judges success from the first reply line. Numeric and enum setters take the
 * first run of digits in the reply and compare it with the requested value through
 * VerifyLineContaintsInt. Date setters instead require the reply to contain the same formatted
 * time text, and on/off setters look for fixed words. SetZeroDepth skips Send: it locks the
 * connection and writes and reads it directly. RunSampleProgram is the only method that changes
 * the connection's status. Rejected arguments return false before anything is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using L200XLibrary.Interfaces;
using L200XLibrary.Models;

namespace L200XLibrary.Implementations
{
    public class InstrumentProgrammer : IInstrumentProgrammer
    {
        #region Fields
        /// <summary>
        /// Injected once and never replaced; every setter except SetZeroDepth talks to the
        /// instrument only through this sender.
        /// </summary>
        private ICommandSender _commandSender;
        #endregion

        #region Constructors
        public InstrumentProgrammer(ICommandSender commandSender)
        {
            this._commandSender = commandSender;
        }
        #endregion

        #region Methods
        public bool SetClock(IInstrumentConnection connection, DateTime date)
        {
            var timeString = "";
            try
            {
                // Invariant culture keeps the sent text, and the text later searched for in the
                // reply, independent of the machine's locale. A format exception becomes false
                // before any command is sent.
                timeString = date.ToString(L200XConfigurationSettings.TimeFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            // Succeeds only if the first reply line echoes the formatted time text; an empty reply
            // list counts as failure.
            List<string> result = _commandSender.Send(connection, "SC " + timeString, Int32.MaxValue);
            if (result.Count > 0)
                return result[0].Contains(timeString);
            else
                return false;
        }

        public bool SetZeroDepth(IInstrumentConnection connection)
        {
            string result = "";
            // Locking on the connection object serializes this exchange with any other code that
            // locks the same object, such as SerialPortConnection.Initialize, which locks on
            // itself.
            lock (connection)
            {
                // If no prompt is obtained, nothing is written, result stays empty and the method
                // returns false.
                if (true == _commandSender.GetPrompt(connection))
                {
                    connection.Write("zd" + "\r");
                    // The pause gives the instrument time to answer "zd" before "1" is sent.
                    // SerialPortConnection.Write discards unread input, so any text already
                    // received is dropped before "1" goes out.
                    System.Threading.Thread.Sleep(500);
                    connection.Write("1" + "\r");
                    // Two lines are read after "1" and only the second is kept. It must contain
                    // "New offset is" for success.
                    result = connection.ReadLine();
                    result = connection.ReadLine();
                }
            }
            return result.Contains("New offset is");
        }

        public bool RunSampleProgram(IInstrumentConnection connection)
        {
            // A limit of 1 is passed because only the first reply line is inspected.
            List<string> result = _commandSender.Send(connection, "GO", 1);
            if (!(result.FirstOrDefault() ?? "").Contains("Starting sampling"))
                return false;

            // Status changes only after the reply confirms sampling started; SerialPortConnection
            // raises StatusChanged here.
            connection.SampleProgramIsRunning(true);
            return true;
        }

        public bool SetSamplingMode(IInstrumentConnection connection, SamplingModeType samplingMode)
        {
            // Enum.IsDefined rejects integers cast to the enum that match no member, and Undefined
            // is excluded separately, so only real modes are sent.
            if (!Enum.IsDefined(typeof(SamplingModeType), samplingMode) || samplingMode == SamplingModeType.Undefined)
                return false; 

            // ToString("d") sends the numeric value of the member. For example, a member whose
            // value is 2 is sent as "OM 2".
            List<string> result = _commandSender.Send(connection, "OM " + samplingMode.ToString("d"), Int32.MaxValue);
            // Only the first digit run counts. A reply of "Mode 2" yields "2", and an empty reply
            // yields "", which fails to parse and gives false.
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, (int)samplingMode); 
        }

        public bool SetSampleAverage(IInstrumentConnection connection, int sampleAverage)
        {
            // Zero and negative counts are rejected without contacting the instrument.
            if (sampleAverage <= 0)
                return false;

            // For example, 10 sends "MA 10" and succeeds if the first number in the reply is 10.
            List<string> result = _commandSender.Send(connection, "MA " + sampleAverage.ToString(), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, sampleAverage);
        }

        public bool SetSampleInterval(IInstrumentConnection connection, int sampleInterval)
        {
            // Same shape as SetSampleAverage: the value must be positive and the first number in
            // the reply must equal it.
            if (sampleInterval <= 0)
                return false;

            List<string> result = _commandSender.Send(connection, "SI " + sampleInterval.ToString(), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, sampleInterval);
        }

        public bool SetSamplesPerBurst(IInstrumentConnection connection, int samplesPerBurst)
        {
            // Only positive burst sizes are sent.
            if (samplesPerBurst <= 0)
                return false;

            List<string> result = _commandSender.Send(connection, "SB " + samplesPerBurst.ToString(), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, samplesPerBurst);
        }

        public bool SetBurstInterval(IInstrumentConnection connection, int burstInterval)
        {
            // Only positive burst intervals are sent.
            if (burstInterval <= 0)
                return false;

            List<string> result = _commandSender.Send(connection, "BI " + burstInterval.ToString(), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, burstInterval);
        }

        public bool SetStartCondition(IInstrumentConnection connection, StartConditionType startCondition)
        {
            // Same validation as SetSamplingMode: defined members other than Undefined only.
            if (!Enum.IsDefined(typeof(StartConditionType), startCondition) || startCondition == StartConditionType.Undefined)
                return false;

            List<string> result = _commandSender.Send(connection, "ST " + startCondition.ToString("d"), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, (int)startCondition);
        }

        public bool SetStartConditionData(IInstrumentConnection connection, int startConditionData)
        {
            // Zero is allowed here, unlike the interval and count setters; only negatives are
            // refused.
            if (startConditionData < 0)
                return false;

            // "TD" is also used by SetStartConditionDate; this overload sends a plain number.
            List<string> result = _commandSender.Send(connection, "TD " + startConditionData.ToString(), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, startConditionData);
        }

        public bool SetStartConditionDate(IInstrumentConnection connection, DateTime? startConditionDate)
        {
            var timeString = "";
            try
            {
                // A null argument makes .Value throw InvalidOperationException, which the catch
                // turns into false.
                timeString = startConditionDate.Value.ToString(L200XConfigurationSettings.TimeFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            // Guards against a format that produces empty text, because every reply would contain
            // an empty string.
            if (string.IsNullOrEmpty(timeString))
                return false;

            // Same "TD" command as SetStartConditionData, but carrying date text; success needs
            // that text echoed in the first reply line.
            List<string> result = _commandSender.Send(connection, "TD " + timeString, Int32.MaxValue);
            return (result.FirstOrDefault() ?? "").Contains(timeString);
        }

        public bool SetStopCondition(IInstrumentConnection connection, StopConditionType stopCondition)
        {
            if (!Enum.IsDefined(typeof(StopConditionType), stopCondition) || stopCondition == StopConditionType.Undefined)
                return false;

            List<string> result = _commandSender.Send(connection, "SP " + stopCondition.ToString("d"), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, (int)stopCondition);
        }

        public bool SetStopConditionData(IInstrumentConnection connection, int stopConditionData)
        {
            // Zero is accepted; only negatives are refused.
            if (stopConditionData < 0)
                return false;

            List<string> result = _commandSender.Send(connection, "PD " + stopConditionData.ToString(), Int32.MaxValue);
            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, stopConditionData);
        }

        public bool SetStopConditionDate(IInstrumentConnection connection, DateTime? stopConditionDate)
        {
            var timeString = "";
            try
            {
                // Same null and format handling as SetStartConditionDate, but sent with "PD".
                timeString = stopConditionDate.Value.ToString(L200XConfigurationSettings.TimeFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            if (string.IsNullOrEmpty(timeString))
                return false;

            List<string> result = _commandSender.Send(connection, "PD " + timeString, Int32.MaxValue);
            return (result.FirstOrDefault() ?? "").Contains(timeString);
        }

        public bool SetAutoStart(IInstrumentConnection connection, bool autostart)
        {
            // The flag goes out as 1 or 0, for example "AS 1".
            var autostartInt = autostart ? 1 : 0;
            List<string> result = _commandSender.Send(connection, "AS " + autostartInt.ToString(), Int32.MaxValue);
            if (autostart)
            {
                // The check is a case-sensitive substring match on the first reply line only.
                if(false == (result.FirstOrDefault() ?? "").Contains("on"))
                    return false;
            }
            else
            {
                if (false == (result.FirstOrDefault() ?? "").Contains("off"))
                    return false;
            }
            return true;
        }

        public bool SetPathlength(IInstrumentConnection connection, int pathlength)
        {
            // Accepts 1 up to the configured full pathlength, inclusive.
            if (pathlength <= 0 || pathlength > L200XConfigurationSettings.FullPathlength_mm)
                return false;

            List<string> result = _commandSender.Send(connection, "pathlength " + pathlength.ToString(), Int32.MaxValue);
            // An "ERROR" reply is rejected before digit parsing, so a number inside an error
            // message cannot pass as confirmation.
            if ((result.FirstOrDefault() ?? "").Contains("ERROR"))
                return false;

            string resultString = Regex.Match(result.FirstOrDefault() ?? "", @"\d+").Value;
            return VerifyLineContaintsInt(resultString, pathlength);
        }

        public bool SetBioBlock(IInstrumentConnection connection, bool bioblock)
        {
            // True is sent as "auto", not "on", and the expected replies differ from the sent
            // words.
            var autoOrOff = bioblock ? "auto" : "off";
            List<string> result = _commandSender.Send(connection, "bioblock " + autoOrOff, Int32.MaxValue);
            if (bioblock)
            {
                // Expects "Auto on" for auto and "Auto off" for off, both case-sensitive.
                if (false == (result.FirstOrDefault() ?? "").Contains("Auto on"))
                    return false;
            }
            else
            {
                if (false == (result.FirstOrDefault() ?? "").Contains("Auto off"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// TryParse fails on an empty string or on a digit run too large for int (for example
        /// "99999999999"), giving false; otherwise the parsed value must equal expected.
        /// </summary>
        private bool VerifyLineContaintsInt(string result, int expected)
        {
            int resultInt;
            return (int.TryParse(result, out resultInt)) && (resultInt == expected);
        }
        #endregion
    }
}
