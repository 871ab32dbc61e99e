/*
 * Turns a raw data record into a processed one by applying linear calibration from a coefficient
 * set. Power readings are scaled, depth and temperature get a factor and an offset, and the date,
 * voltages, humidity, accelerometer, pressure and light values are copied unchanged.
 */
using L200XLibrary.Interfaces;
using L200XLibrary.Models;

namespace L200XLibrary.Implementations
{
    public class DataRecordProcessor : IDataRecordProcessor
    { 
        public L200XProcessedDataModel ApplyMetaDataCoefficients(L200XRawDataModel rawDataRecord, L200XCoeffModel coefficients)
        {
            // Depth and temperature use value × factor + offset; a raw depth of 2500 with factor
            // 0.01 and offset −10 gives 15. Members not assigned here, such as MeanDiameter and
            // ParticleSizeDistribution, keep the processed model's defaults.
            return new L200XProcessedDataModel()
            {
                TransmittedPower = rawDataRecord.TransmittedPower * coefficients.LaserTransmissionScale,
                ReferencePower = rawDataRecord.ReferencePower * coefficients.LaserReferenceScale,
                SupplyVoltage_volts = rawDataRecord.SupplyVoltage_volts,
                AnalogInput1_volts = rawDataRecord.AnalogInput1_volts,
                Depth = (rawDataRecord.Depth * coefficients.DepthDisplayFactor) + coefficients.DepthDisplayOffset,
                Temperature = (rawDataRecord.Temperature * coefficients.TemperatureDisplayFactor) + coefficients.TemperatureDisplayoffset,
                Year = rawDataRecord.Year,
                Month = rawDataRecord.Month,
                Day = rawDataRecord.Day,
                Hour = rawDataRecord.Hour,
                Minute = rawDataRecord.Minute,
                Second = rawDataRecord.Second,
                AnalogInput2_volts = rawDataRecord.AnalogInput2_volts,
                Humidity = rawDataRecord.Humidity,
                AccelerometerX = rawDataRecord.AccelerometerX,
                AccelerometerY = rawDataRecord.AccelerometerY,
                AccelerometerZ = rawDataRecord.AccelerometerZ,
                RawPressure_msw = rawDataRecord.RawPressure_msw,
                RawPressure_lsw = rawDataRecord.RawPressure_lsw,
                AmbientLight = rawDataRecord.AmbientLight,
                AnalogInput3_volts = rawDataRecord.AnalogInput3_volts
            };
        }
    }
}
