using System;
using L200XLibrary.Models;

namespace L200XLibrary.Interfaces
{
    /// <summary>
    /// Contract for sending sampling-schedule settings to an instrument over an open connection.
    /// Each setter returns a bool for that single command, so a caller programming several settings
    /// must check every result. Each setter returns false instead of throwing when the argument is
    /// rejected or the reply does not confirm it.
    /// </summary>
    public interface IInstrumentProgrammer
    {
        bool SetClock(IInstrumentConnection connection, DateTime date);

        bool SetZeroDepth(IInstrumentConnection connection);

        /// <summary>
        /// In InstrumentProgrammer, success also switches the connection's status to
        /// SampleProgramRunning.
        /// </summary>
        bool RunSampleProgram(IInstrumentConnection connection);

        bool SetSamplingMode(IInstrumentConnection connection, SamplingModeType samplingMode);

        bool SetSampleAverage(IInstrumentConnection connection, int sampleAverage);

        bool SetSampleInterval(IInstrumentConnection connection, int sampleInterval);

        bool SetSamplesPerBurst(IInstrumentConnection connection, int samplesPerBurst);

        bool SetBurstInterval(IInstrumentConnection connection, int burstInterval);

        bool SetStartCondition(IInstrumentConnection connection, StartConditionType startCondition);

        bool SetStartConditionData(IInstrumentConnection connection, int startConditionData);

        /// <summary>
        /// The start date is nullable, so a start condition can be set without a date.
        /// </summary>
        bool SetStartConditionDate(IInstrumentConnection connection, DateTime? startConditionDate);

        bool SetStopCondition(IInstrumentConnection connection, StopConditionType stopCondition);

        bool SetStopConditionData(IInstrumentConnection connection, int stopConditionData);

        /// <summary>
        /// The stop date is nullable, so a stop condition can be set without a date.
        /// </summary>
        bool SetStopConditionDate(IInstrumentConnection connection, DateTime? stopConditionDate);

        bool SetAutoStart(IInstrumentConnection connection, bool autostart);

        /// <summary>
        /// Pathlength is an integer, checked against FullPathlength_mm before sending.
        /// </summary>
        bool SetPathlength(IInstrumentConnection connection, int pathlength);
        
        bool SetBioBlock(IInstrumentConnection connection, bool bioblock);
    }
}
