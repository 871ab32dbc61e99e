using System;
using System.Threading;

namespace L200XLibrary.Models
{
    /// <summary>
    /// Settings for one file-processing run: the source and output base name, inversion choices,
    /// record range, progress reporting, cancellation and a replacement background.
    /// </summary>
    public class FileProcConfig
    {
        public String SourceFilePath { get; set; }
        public String OutputFilePathAndBaseName { get; set; }

        public Boolean SphericalInversion { get; set; }
        public Boolean IrregularShapeInversion { get; set; }
        /// <summary>
        /// the index of the data record at which to start producing output records <example>first => 0, after => (num data records)</example>
        /// </summary>
        public long StartingIndex { get; set; }
        /// <summary>
        /// the index of the data record up to which (including) output records are to be produced <example>first => 0, after => (num data records)</example>
        /// </summary>
        public long EndingIndex { get; set; }
        public IProgress<double> PercentageComplete { get; set; }
        public L200XBackgroundScatterModel AlternateBackground { get; set; }
        public CancellationToken CancelToken { get; set; }
        public Int64 DataRecordBufferLength { get; set; }
    }
}
