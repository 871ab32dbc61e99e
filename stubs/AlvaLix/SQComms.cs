// Stand-in for the outside AlvaLix serial-search library, which no package registry serves.
// Only the member the library calls is here; it does the real search over serial ports.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace AlvaLix
{
    public static class SQComms
    {
        /// <summary>
        /// Tries the preferred port, then (when autoSearch) every serial port, at each baud rate. A
        /// port that shows a prompt is left open and its name returned in preferredComPort; one that
        /// shows a sleeping string is woken with Ctrl-C first.
        /// </summary>
        public static bool SearchForInstrument(out SerialPort port, int[] baudRates, ref string preferredComPort,
            bool autoSearch, string[] prompts, string[] sleepingStrings)
        {
            var candidates = new List<string>();
            if (!string.IsNullOrEmpty(preferredComPort))
                candidates.Add(preferredComPort);
            if (autoSearch)
                candidates.AddRange(SerialPort.GetPortNames().Where(x => !candidates.Contains(x)));

            foreach (var name in candidates)
            {
                foreach (var baudRate in baudRates)
                {
                    port = new SerialPort(name, baudRate) { ReadTimeout = 100 };
                    try
                    {
                        port.Open();
                        port.Write("\r");
                        var wanted = prompts.Concat(sleepingStrings).ToArray();
                        var received = ReadForAboutASecond(port, wanted);
                        if (!prompts.Any(received.Contains) && sleepingStrings.Any(received.Contains))
                        {
                            port.Write(new byte[] { 3 }, 0, 1);
                            Thread.Sleep(500);
                            port.Write(new byte[] { 3 }, 0, 1);
                            port.Write("\r");
                            received = ReadForAboutASecond(port, prompts);
                        }
                        if (prompts.Any(received.Contains))
                        {
                            preferredComPort = name;
                            return true;
                        }
                    }
                    catch { }
                    port.Dispose();
                }
            }
            port = null;
            return false;
        }

        /// <summary>
        /// Reads for up to a second and a half, less once one of the wanted strings has arrived.
        /// </summary>
        private static string ReadForAboutASecond(SerialPort port, string[] wanted)
        {
            var received = "";
            var end = DateTime.Now.AddSeconds(1.5);
            while (DateTime.Now < end && !wanted.Any(received.Contains))
            {
                try { received += (char)port.ReadChar(); }
                catch (TimeoutException) { }
            }
            return received;
        }
    }
}
