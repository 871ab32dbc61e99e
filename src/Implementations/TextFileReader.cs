/*
 * Reads instrument text files into models: comma-separated processed data records, a
 * one-value-per-line background scatter file, and a "key: value" sampling configuration file.
 * Numeric and boolean fields go through lenient parsers that turn unparseable text into 0 or
 * false, so bad values don't throw, though too few lines or an unknown enum name can. Processed
 * records can be paged by line offset and count, with GetNumberOfRecordsInFile supplying the
 * total.
 */
using L200XLibrary.Interfaces;
using L200XLibrary.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace L200XLibrary.Implementations
{
    public class TextFileReader : ITextFileReader
    {
        public List<L200XProcessedDataModel> ReadProcessedDataRecords(string filename, long offset, long numberOfRecords)
        {
            List<L200XProcessedDataModel> output = new List<L200XProcessedDataModel>();

            using (StreamReader reader = new StreamReader(filename))
            {
                // Lines are skipped one at a time, so offset counts lines; skipping past the end
                // just reads nulls and returns an empty list.
                for (int i = 0; i < offset; i++)
                {
                    reader.ReadLine();
                }

                // Reading stops early at end of file or at the first blank line; a 100-line file
                // with no blank lines, read at offset 95 with a count of 10, returns 5 records.
                for (int i = 0; i < numberOfRecords; i++)
                {
                    string line = reader.ReadLine();
                    if (string.IsNullOrEmpty(line))
                    {
                        break;
                    }
                    output.Add(ParseProcessedRecord(line));
                }

                return output;
            }
        }

        public long GetNumberOfRecordsInFile(string filename)
        {
            // Counts every line, blank ones included, so the total can exceed what
            // ReadProcessedDataRecords returns.
            return File.ReadLines(filename).Count();
        }

        public L200XBackgroundScatterModel ReadBGTFile(string filename)
        {
            string[] lines = File.ReadAllLines(filename);
            for (int i = 0; i < lines.Length; i++)
            {
                // Trimming commas from both ends lets a line such as "123,," parse as 123.
                lines[i] = lines[i].Trim(',');
            }
            L200XBackgroundScatterModel output = new L200XBackgroundScatterModel();

            // Values are taken by position: the first NumberOfRings lines (36) are detector
            // counts, then 23 lines in fixed order, so a file shorter than 59 lines throws
            // IndexOutOfRangeException.
            int counter = 0;
            for (; counter < L200XConfigurationSettings.NumberOfRings; counter++)
            {
                // A line of 12.5 becomes a count of 125.
                output.DetectorCounts[counter] = ParseDouble(lines[counter]) * 10;   // to match raw data counts
            }
            output.TransmittedPower = ParseDouble(lines[counter++]);
            // Casting a double to ushort drops the fraction, so 1234.9 becomes 1234.
            output.SupplyVoltage = (ushort)(ParseDouble(lines[counter++]));
            output.AnalogInput1 = (ushort)(ParseDouble(lines[counter++]));
            output.ReferencePower = ParseDouble(lines[counter++]);
            output.Depth = (ushort)ParseDouble(lines[counter++]);
            output.Temperature = (ushort)ParseDouble(lines[counter++]);
            output.Year = (ushort)ParseDouble(lines[counter++]);
            output.Month = (ushort)ParseDouble(lines[counter++]);
            output.Day = (ushort)ParseDouble(lines[counter++]);
            output.Hour = (ushort)ParseDouble(lines[counter++]);
            output.Minute = (ushort)ParseDouble(lines[counter++]);
            output.Second = (ushort)ParseDouble(lines[counter++]);
            output.AnalogInput2 = (ushort)ParseDouble(lines[counter++]);
            output.EstimatedMeanDiameter = (ushort)ParseDouble(lines[counter++]);
            output.EffectivePathlength = (ushort)ParseDouble(lines[counter++]);
            output.Humidity = (ushort)ParseDouble(lines[counter++]);
            output.AccelerometerX = (ushort)ParseDouble(lines[counter++]);
            output.AccelerometerY = (ushort)ParseDouble(lines[counter++]);
            output.AccelerometerZ = (ushort)ParseDouble(lines[counter++]);
            output.RawPressure_msw = (ushort)ParseDouble(lines[counter++]);
            output.RawPressure_lsw = (ushort)ParseDouble(lines[counter++]);
            output.AmbientLight = (ushort)ParseDouble(lines[counter++]);
            output.AnalogInput3 = (ushort)ParseDouble(lines[counter++]);

            return output;
        }

        private L200XProcessedDataModel ParseProcessedRecord(string line)
        {

            L200XProcessedDataModel record = new L200XProcessedDataModel();

            string[] pieces = line.Split(',');
            // A line with fewer than 61 comma fields yields a record left at its defaults rather
            // than an exception; with 36 distribution bins that is the bins plus the 25 fields
            // read below.
            if (pieces.Length < 61)
            {
                return record;
            }

            int counter = 0;
            // Distribution bins come first, as many as the model's array holds, then the scalar
            // fields in fixed order; extra trailing fields are ignored.
            for (; counter < record.ParticleSizeDistribution.Length; counter++)
            {
                record.ParticleSizeDistribution[counter] = ParseDouble(pieces[counter]);
            }

            record.TransmittedPower = ParseDouble(pieces[counter++]);
            record.SupplyVoltage_volts = ParseDouble(pieces[counter++]);
            record.AnalogInput1_volts = ParseDouble(pieces[counter++]);
            record.ReferencePower = ParseDouble(pieces[counter++]);
            record.Depth = ParseDouble(pieces[counter++]);
            record.Temperature = ParseDouble(pieces[counter++]);
            record.Year = ParseUshort(pieces[counter++]);
            record.Month = ParseUshort(pieces[counter++]);
            record.Day = ParseUshort(pieces[counter++]);
            record.Hour = ParseUshort(pieces[counter++]);
            record.Minute = ParseUshort(pieces[counter++]);
            record.Second = ParseUshort(pieces[counter++]);
            record.AnalogInput2_volts = ParseDouble(pieces[counter++]);
            record.MeanDiameter = ParseDouble(pieces[counter++]);
            record.TotalConcentration = ParseDouble(pieces[counter++]);
            record.Humidity = ParseUshort(pieces[counter++]);
            record.AccelerometerX = ParseUshort(pieces[counter++]);
            record.AccelerometerY = ParseUshort(pieces[counter++]);
            record.AccelerometerZ = ParseUshort(pieces[counter++]);
            record.RawPressure_msw = ParseUshort(pieces[counter++]);
            record.RawPressure_lsw = ParseUshort(pieces[counter++]);
            record.AmbientLight = ParseUshort(pieces[counter++]);
            record.AnalogInput3_volts = ParseDouble(pieces[counter++]);
            record.OpticalTranmsision = ParseDouble(pieces[counter++]);
            record.BeamAttenuation = ParseDouble(pieces[counter++]);
            return record;
        }

        public L200XSamplingConfigurationModel ReadLOPFile(string filename)
        {
            L200XSamplingConfigurationModel config = new L200XSamplingConfigurationModel();
            using (StreamReader reader = new StreamReader(filename))
            {
                int count = 0;
                string line = reader.ReadLine();
                // Reading stops at the first empty line or after 50 lines, whichever comes first;
                // lines without a colon still count toward the 50.
                while (!string.IsNullOrEmpty(line) && count < 50)
                {
                    count++;
                    // Splitting into at most two parts keeps later colons in the value, so "Start
                    // Condition Data: 12:30:00" keeps "12:30:00".
                    string[] splits = line.Split(new char[] { ':' }, 2);
                    if (splits.Count() < 2)
                    {
                        line = reader.ReadLine();
                        continue;
                    }
                    // Keys are trimmed and lower-cased so "Sample Interval " matches; unlisted
                    // keys are ignored and a repeated key overwrites the earlier value.
                    string key = splits[0].Trim().ToLower();
                    string valueString = splits[1].Trim();
                    switch (key)
                    {
                        case "effective pathlength":
                            config.EffectivePathlength = ParseUshort(valueString);
                            break;
                        case "bioblock":
                            config.BioBlock = ParseBool(valueString);
                            break;
                        case "settling column":
                            config.SettlingColumn = ParseBool(valueString);
                            break;
                        case "start condition":
                            // Unlike the lenient helpers, Enum.Parse is case-sensitive here and
                            // throws on a name the enum lacks.
                            config.StartCondition = (StartConditionType)Enum.Parse(typeof(StartConditionType), valueString);
                            break;
                        case "start condition data":
                            config.StartConditionData = valueString;
                            break;
                        case "stop condition":
                            config.StopCondition = (StopConditionType)Enum.Parse(typeof(StopConditionType), valueString);
                            break;
                        case "stop condition data":
                            config.StopConditionData = valueString;
                            break;
                        case "measurements per average":
                            config.MeasurementsPerAverage = ParseUshort(valueString);
                            break;
                        case "sample interval":
                            config.SampleInterval = ParseUshort(valueString);
                            break;
                        case "sample mode":
                            config.SampleMode = (SamplingModeType)Enum.Parse(typeof(SamplingModeType), valueString);
                            break;
                        case "samples per burst":
                            config.SamplesPerBurst = ParseUshort(valueString);
                            break;
                        case "burst interval":
                            config.BurstInterval = ParseUshort(valueString);
                            break;
                        case "transmit raw":
                            config.TransmitRaw = ParseUshort(valueString);
                            break;
                        case "autostart":
                            config.AutoStart = ParseBool(valueString);
                            break;
                        case "external sensor power":
                            config.ExternalSensorPowerEnabled = ParseBool(valueString);
                            break;
                        case "external sensor warmup":
                            config.ExternalSensorWarmup = ParseUshort(valueString);
                            break;
                    }
                    line = reader.ReadLine();
                }
            }
            return config;
        }

        private double ParseDouble(string number)
        {
            double output;
            // NumberStyles.Any with the invariant culture accepts forms like "1,234.5", "-3" and
            // "1e3", always with '.' as the decimal point; anything else becomes 0.0.
            if (!double.TryParse(number, NumberStyles.Any, CultureInfo.InvariantCulture, out output))
            {
                return 0.0;
            }
            return output;
        }
        private ushort ParseUshort(string number)
        {
            ushort output;
            // Uses the current culture and the integer style, so "-1", "70000" and "12.5" all fail
            // and give 0.
            if (!ushort.TryParse(number, out output))
            {
                return 0;
            }
            return output;
        }
        private bool ParseBool(string boolString)
        {
            bool output;
            // Accepts "true" or "false" in any letter case; anything else, "1" included, yields
            // false.
            if (!bool.TryParse(boolString, out output))
            {
                return false;
            }
            return output;
        }
    }
}
