/*
 * Declares queries against a live instrument, each taking an open IInstrumentConnection and
 * returning status, clock time, the user background scatter and its date, or supply voltage.
 */
using L200XLibrary.Models;
using System;

namespace L200XLibrary.Interfaces
{
    public interface IInstrumentStatusReader
    {
        L200XStatusModel GetStatus(IInstrumentConnection connection);
        DateTime GetTime(IInstrumentConnection connection);
        DateTime GetUserBackgroundDate(IInstrumentConnection connection);
        L200XBackgroundScatterModel GetUserBackground(IInstrumentConnection connection);
        double GetSupplyVoltage(IInstrumentConnection connection);
    }
}
