/*
 * Writes L200X data models as text. Record CSV writers append one comma-separated line per call.
 * The BGT and LOP writers overwrite a file with one value per line. Every value goes through
 * WriteToFile, which writes the value and then the current _delimiter unless told to skip it. The
 * BGT and LOP writers change _delimiter only for the length of their call and restore it in a
 * finally block. Decimal values are formatted with a NumberFormatInfo whose decimal separator is
 * ".", so the output does not depend on the machine's culture settings.
 */
using L200XLibrary.Interfaces;
using L200XLibrary.Models;
using System.Globalization;
using System.IO;

namespace L200XLibrary.Implementations {
    public class TextFileWriter : ITextFileWriter {


        /// <summary>
        /// Separator for record CSV lines; the last value of each line is written with noDelimiter
        /// so lines do not end with a trailing separator.
        /// </summary>
        private string _delimiter = ", ";

        /// <summary>
        /// Opens the file in append mode on each call, creating it if absent, so each call adds
        /// exactly one line: the PSD bins first, then 25 fixed columns ending with optical
        /// transmission and beam attenuation.
        /// </summary>
        public void WriteProcessedRecordCSV(string filename, L200XProcessedDataModel processedRecord) {
            using (StreamWriter stream = new StreamWriter(filename, append: true)) {
                // Uses "." as the decimal point regardless of culture, so a comma culture cannot
                // produce "1,2346", which would read as two columns in a comma-delimited line.
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";
                for (int i = 0; i < processedRecord.ParticleSizeDistribution.Length; i++) {
                    // Four fixed decimals, e.g. 1.23456 is written as "1.2346".
                    WriteToFile(stream, processedRecord.ParticleSizeDistribution[i].ToString("0.0000", nfi));
                }

                WriteToFile(stream, processedRecord.TransmittedPower.ToString("0.0000", nfi));
                WriteToFile(stream, processedRecord.SupplyVoltage_volts.ToString("0.00", nfi));
                WriteToFile(stream, processedRecord.AnalogInput1_volts.ToString("0.000", nfi));
                WriteToFile(stream, processedRecord.ReferencePower.ToString("0.0000", nfi));
                WriteToFile(stream, processedRecord.Depth.ToString("0.00", nfi));
                WriteToFile(stream, processedRecord.Temperature.ToString("0.000", nfi));
                // Date and time parts and the sensor fields below that take no format string are
                // written with the default ToString.
                WriteToFile(stream, processedRecord.Year.ToString());
                WriteToFile(stream, processedRecord.Month.ToString());
                WriteToFile(stream, processedRecord.Day.ToString());
                WriteToFile(stream, processedRecord.Hour.ToString());
                WriteToFile(stream, processedRecord.Minute.ToString());
                WriteToFile(stream, processedRecord.Second.ToString());
                WriteToFile(stream, processedRecord.AnalogInput2_volts.ToString("0.000", nfi));
                WriteToFile(stream, processedRecord.MeanDiameter.ToString("0.00", nfi));
                WriteToFile(stream, processedRecord.TotalConcentration.ToString("0.0000", nfi));
                WriteToFile(stream, processedRecord.Humidity.ToString());
                WriteToFile(stream, processedRecord.AccelerometerX.ToString());
                WriteToFile(stream, processedRecord.AccelerometerY.ToString());
                WriteToFile(stream, processedRecord.AccelerometerZ.ToString());
                WriteToFile(stream, processedRecord.RawPressure_msw.ToString());
                WriteToFile(stream, processedRecord.RawPressure_lsw.ToString());
                WriteToFile(stream, processedRecord.AmbientLight.ToString());
                WriteToFile(stream, processedRecord.AnalogInput3_volts.ToString("0.000", nfi));
                WriteToFile(stream, processedRecord.OpticalTranmsision.ToString("0.000", nfi));
                // The last column is written without a delimiter; WriteLine then ends the record.
                WriteToFile(stream, processedRecord.BeamAttenuation.ToString("0.000", nfi), noDelimiter: true);
                stream.WriteLine();
            }
        }

        /// <summary>
        /// Raw counterpart of the processed CSV: detector counts first, then 23 columns with no
        /// format strings. The estimated mean diameter and concentration sit in the same positions
        /// as the processed file's mean diameter and total concentration. The processed file adds
        /// two more columns at the end.
        /// </summary>
        public void WriteRawRecordCSV(string filename, L200XRawDataModel rawDataRecord) {
            using (StreamWriter stream = new StreamWriter(filename, append: true)) {
                for (int i = 0; i < rawDataRecord.DetectorCounts.Length; i++) {
                    WriteToFile(stream, rawDataRecord.DetectorCounts[i].ToString());
                }
                WriteToFile(stream, rawDataRecord.TransmittedPower.ToString());
                WriteToFile(stream, rawDataRecord.SupplyVoltage.ToString());
                WriteToFile(stream, rawDataRecord.AnalogInput1.ToString());
                WriteToFile(stream, rawDataRecord.ReferencePower.ToString());
                WriteToFile(stream, rawDataRecord.Depth.ToString());
                WriteToFile(stream, rawDataRecord.Temperature.ToString());
                WriteToFile(stream, rawDataRecord.Year.ToString());
                WriteToFile(stream, rawDataRecord.Month.ToString());
                WriteToFile(stream, rawDataRecord.Day.ToString());
                WriteToFile(stream, rawDataRecord.Hour.ToString());
                WriteToFile(stream, rawDataRecord.Minute.ToString());
                WriteToFile(stream, rawDataRecord.Second.ToString());
                WriteToFile(stream, rawDataRecord.AnalogInput2.ToString());
                WriteToFile(stream, rawDataRecord.EstimatedMeanDiameter.ToString());
                WriteToFile(stream, rawDataRecord.EstimatedConcentration.ToString());
                WriteToFile(stream, rawDataRecord.Humidity.ToString());
                WriteToFile(stream, rawDataRecord.AccelerometerX.ToString());
                WriteToFile(stream, rawDataRecord.AccelerometerY.ToString());
                WriteToFile(stream, rawDataRecord.AccelerometerZ.ToString());
                WriteToFile(stream, rawDataRecord.RawPressure_msw.ToString());
                WriteToFile(stream, rawDataRecord.RawPressure_lsw.ToString());
                WriteToFile(stream, rawDataRecord.AmbientLight.ToString());
                WriteToFile(stream, rawDataRecord.AnalogInput3.ToString(), noDelimiter: true);
                stream.WriteLine();
            }
        }

        /// <summary>
        /// Overwrites the file with a single background record. Each value goes on its own line
        /// ending in ",\r\n", except the last, which is followed only by the final WriteLine.
        /// </summary>
        public void WriteBGTFile(string filename, L200XBackgroundScatterModel backgroundRecord) {
            // Saved so the record CSV separator is back in place for later calls on this instance.
            string currentDelimiter = _delimiter;
            // The old delimiter is saved first and restored below, also when writing throws.
            _delimiter = ",\r\n"; //BGT format requires each value be on a new line
            var nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            try {
                using (StreamWriter stream = new StreamWriter(filename, false)) {
                    for (int i = 0; i < backgroundRecord.DetectorCounts.Length; i++) {
                        // Detector counts are divided by 10 before formatting, e.g. a count of
                        // 12345 becomes 1234.5, written as "1.234500e+003".
                        WriteToFile(stream, (backgroundRecord.DetectorCounts[i] / 10.0).ToString("0.000000e+000", nfi));
                    }
                    WriteToFile(stream, backgroundRecord.TransmittedPower.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.SupplyVoltage.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.AnalogInput1.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.ReferencePower.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Depth.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Temperature.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Year.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Month.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Day.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Hour.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Minute.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Second.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.AnalogInput2.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.EstimatedMeanDiameter.ToString("0.000000e+000", nfi));
                    // This position holds the effective pathlength; the raw CSV puts estimated
                    // concentration in the same slot.
                    WriteToFile(stream, backgroundRecord.EffectivePathlength.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.Humidity.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.AccelerometerX.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.AccelerometerY.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.AccelerometerZ.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.RawPressure_msw.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.RawPressure_lsw.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.AmbientLight.ToString("0.000000e+000", nfi));
                    WriteToFile(stream, backgroundRecord.AnalogInput3.ToString("0.000000e+000", nfi), noDelimiter: true);
                    stream.WriteLine();
                }
            }
            finally {
                _delimiter = currentDelimiter;
            }
        }

        /// <summary>
        /// Overwrites the file with a human-readable "Label: value" line per sampling setting,
        /// followed by a blank line and a save timestamp.
        /// </summary>
        public void WriteLOPFile(string filename, L200XSamplingConfigurationModel config) {
            string currentDelimiter = _delimiter;
            // The delimiter is swapped only for the duration of this method, and restored also when
            // writing throws.
            _delimiter = "\r\n";
            try {
                using (StreamWriter stream = new StreamWriter(filename, false)) {
                    // Interpolated values use default formatting, unlike the numeric writers
                    // above, which pass an explicit NumberFormatInfo.
                    WriteToFile(stream, $"Effective Pathlength: {config.EffectivePathlength}");
                    WriteToFile(stream, $"BioBlock: {config.BioBlock}");
                    WriteToFile(stream, $"Settling Column: {config.SettlingColumn}");
                    WriteToFile(stream, $"Start Condition: {config.StartCondition}");
                    WriteToFile(stream, $"Start Condition Data: {config.StartConditionData}");
                    WriteToFile(stream, $"Stop Condition: {config.StopCondition}");
                    WriteToFile(stream, $"Stop Condition Data: {config.StopConditionData}");
                    WriteToFile(stream, $"Measurements Per Average: {config.MeasurementsPerAverage}");
                    WriteToFile(stream, $"Sample Interval: {config.SampleInterval}");
                    WriteToFile(stream, $"Sample Mode: {config.SampleMode}");
                    WriteToFile(stream, $"Samples Per Burst: {config.SamplesPerBurst}");
                    WriteToFile(stream, $"Burst Interval: {config.BurstInterval}");
                    WriteToFile(stream, $"Transmit Raw: {config.TransmitRaw}");
                    WriteToFile(stream, $"AutoStart: {config.AutoStart}");
                    WriteToFile(stream, $"External Sensor Power: {config.ExternalSensorPowerEnabled}");
                    WriteToFile(stream, $"External Sensor Warmup: {config.ExternalSensorWarmup}");
                    // The previous value already ended with "\r\n", so this extra line terminator
                    // leaves a blank line before the timestamp.
                    stream.WriteLine();
                    WriteToFile(stream, $"Date Saved: {System.DateTime.Now.ToString(L200XConfigurationSettings.TimeFormat)}"); //requires that the current system clock is set correctly
                }
            }
            finally {
                _delimiter = currentDelimiter;
            }
        }

        /// <summary>
        /// Shared by all writers: the separator written after each value is whatever _delimiter
        /// holds at the time of the call, which is how the BGT and LOP writers get one value per
        /// line.
        /// </summary>
        private void WriteToFile(StreamWriter stream, string value, bool noDelimiter = false) {
            stream.Write(value);
            if (!noDelimiter) {
                stream.Write(_delimiter);
            }
        }
    }
}
