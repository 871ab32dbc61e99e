/*
 * Command-level contract used by InstrumentProgrammer. Send returns reply lines;
 * InstrumentProgrammer passes a line limit of 1 for GO and int.MaxValue elsewhere. GetPrompt gates
 * raw writes in SetZeroDepth.
 */
using System.Collections.Generic;
using L200XLibrary.Models;

namespace L200XLibrary.Interfaces
{
    public interface ICommandSender
    {
        List<string> Send(IInstrumentConnection connection, string command, int limitResponseLines = int.MaxValue);
        byte[] SendBinaryResponseCommand(IInstrumentConnection connection, string command);
        bool GetPrompt(IInstrumentConnection connection);
        List<string> SendBackgroundCommand(IInstrumentConnection connection, int numMeasurements, System.Action<L200XBackgroundScatterModel> executeOnNewRecord, System.Action<List<string>> executeOnComplete);
    }
}
