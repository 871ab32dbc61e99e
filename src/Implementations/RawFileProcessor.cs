/*
 * Converts a range of records from a binary source file into text outputs: a raw ".rtx" file is
 * always written, and spherical and irregular-shape inversion CSVs are written only when their
 * options are set. ProcessFile reads the per-file metadata once: backgrounds, configuration,
 * coefficients and DCAL values. It then deletes earlier outputs and loads records in chunks of at
 * most DataRecordBufferLength. Each record is converted, inverted and written before the next one
 * is taken. Progress is reported after every chunk. The injected reader, processors and writer are
 * the class's only state.
 */
using L200XLibrary.Interfaces;
using L200XLibrary.Models;
using System.Linq;
using System.Threading.Tasks;

namespace L200XLibrary.Implementations {
    public class RawFileProcessor : IRawFileProcessor {
        IRawBinaryFileReader _rawBinaryFileReader;
        ITextFileWriter _textFileWriter;
        IScatterProcessor _scatterProcessor;
        IDataRecordProcessor _dataRecordProcessor;

        public RawFileProcessor(IRawBinaryFileReader rawBinaryFileReader, ITextFileWriter textFileWriter, IScatterProcessor scatterProcessor, IDataRecordProcessor dataRecordProcessor) {
            _rawBinaryFileReader = rawBinaryFileReader;
            _textFileWriter = textFileWriter;
            _scatterProcessor = scatterProcessor;
            _dataRecordProcessor = dataRecordProcessor;
        }

        public async Task ProcessFile(FileProcConfig options) {
            long totalNumDataRecords = _rawBinaryFileReader.GetNumberOfDataRecords(options.SourceFilePath);

            long numDataRecordsToProcess;
            // EndingIndex -1 means "through the last record"; otherwise the count is EndingIndex
            // minus StartingIndex, e.g. StartingIndex 10 and EndingIndex 30 give 20 records
            // starting at index 10.
            if (options.EndingIndex == -1) {
                numDataRecordsToProcess = totalNumDataRecords - options.StartingIndex;
            } else {
                numDataRecordsToProcess = options.EndingIndex - options.StartingIndex;
            }

            L200XBackgroundScatterModel userBackground;
            // A supplied AlternateBackground replaces the user background stored in the file, but
            // the factory background below is always read from the file.
            if (options.AlternateBackground != null) {
                userBackground = options.AlternateBackground;
            } else {
                userBackground = _rawBinaryFileReader.GetUserBackground(options.SourceFilePath);
            }
            //load various meta data
            L200XBackgroundScatterModel factoryBackground = _rawBinaryFileReader.GetFactoryBackground(options.SourceFilePath);
            L200XConfigModel config = _rawBinaryFileReader.GetConfigurationRecord(options.SourceFilePath);
            L200XCoeffModel coeff = _rawBinaryFileReader.GetCoefficientRecord(options.SourceFilePath);
            double[] dcal = _rawBinaryFileReader.GetDCALRecord(options.SourceFilePath);

            //construct filepaths 
            string irrgularShapeModelFilepath = options.OutputFilePathAndBaseName + "_rs.csv";
            string sphericalModelFilepath = options.OutputFilePathAndBaseName + ".csv";
            string rawRTXFilepath = options.OutputFilePathAndBaseName + ".rtx";

            // The writer appends to these files, so they are deleted first to keep a rerun from
            // adding lines after old results; deleting a file that does not exist does not throw.
            System.IO.File.Delete(irrgularShapeModelFilepath);
            System.IO.File.Delete(sphericalModelFilepath);
            System.IO.File.Delete(rawRTXFilepath);
            long currentRecordIndex = options.StartingIndex;
            long totalRecordsProcessed = 0;
            // Worked chunking: 1000 records with a buffer length of 256 load 256, 256, 256 and
            // then 232 records.
            while (totalRecordsProcessed < numDataRecordsToProcess) {
                long numDataRecordsToLoad = System.Math.Min(numDataRecordsToProcess - totalRecordsProcessed, options.DataRecordBufferLength);
                var rawBuffer = await _rawBinaryFileReader.GetRawDataRecords(options.SourceFilePath, currentRecordIndex, numDataRecordsToLoad);
                // Advances by the number of records actually returned, not by the number
                // requested.
                currentRecordIndex += rawBuffer.Count;
                //compute concentrations and formatted values from the raw (and meta) data that we just loaded
                //and then save to processed data file
                foreach (var rawDataRecord in rawBuffer) {
                    // Cancellation is checked before each record, so lines already written for
                    // earlier records stay in the output files.
                    options.CancelToken.ThrowIfCancellationRequested();
                    // One processed object serves both inversions: transmission and attenuation
                    // are set once, and the irregular-shape pass overwrites the spherical PSD,
                    // mean diameter and total before its own CSV line is written.
                    L200XProcessedDataModel processed = _dataRecordProcessor.ApplyMetaDataCoefficients(rawDataRecord, coeff);
                    processed.OpticalTranmsision = _scatterProcessor.ComputeOpticalTransmission(rawDataRecord, userBackground);
                    // The configured pathlength is in millimetres and is divided by 1000 to pass
                    // metres, e.g. 50 mm becomes 0.05.
                    processed.BeamAttenuation = _scatterProcessor.ComputeBeamAttenuation(processed.OpticalTranmsision, config.EffectivePathlength_mm / 1000.0);

                    if (options.SphericalInversion) {
                        processed.ParticleSizeDistribution = _scatterProcessor.InvertRawToPSD(rawDataRecord, userBackground, factoryBackground, dcal, config.VCC, ParticleInversionType.Spherical, iterations: 50);
                        processed.MeanDiameter = _scatterProcessor.ComputeMeanSize(processed.ParticleSizeDistribution);
                        processed.TotalConcentration = processed.ParticleSizeDistribution.Sum();
                        _textFileWriter.WriteProcessedRecordCSV(sphericalModelFilepath, processed);
                    }
                    if (options.IrregularShapeInversion) {
                        processed.ParticleSizeDistribution = _scatterProcessor.InvertRawToPSD(rawDataRecord, userBackground, factoryBackground, dcal, config.VCC, ParticleInversionType.IrregularShape, iterations: 150);
                        processed.MeanDiameter = _scatterProcessor.ComputeMeanSize(processed.ParticleSizeDistribution);
                        processed.TotalConcentration = processed.ParticleSizeDistribution.Sum();
                        _textFileWriter.WriteProcessedRecordCSV(irrgularShapeModelFilepath, processed);
                    }
                    // The raw line is written for every record whether or not either inversion is
                    // enabled.
                    _textFileWriter.WriteRawRecordCSV(rawRTXFilepath, rawDataRecord);

                }
                totalRecordsProcessed += rawBuffer.Count;
                // Percentage of the requested range, e.g. 512 of 1000 records reports 51.2; if the
                // range is empty the loop never runs and nothing is reported.
                options.PercentageComplete.Report((totalRecordsProcessed * 100.0) / numDataRecordsToProcess);
            }
        }
    }
}
