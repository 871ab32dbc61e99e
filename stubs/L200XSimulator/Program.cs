// The L200X instrument stand-in: a console program that plays the instrument on a pseudo-terminal.
using System;
using System.Threading;

namespace L200XSimulator
{
    public static class Program
    {
        /// <summary>
        /// Prints the pseudo-terminal's path first, then answers on it until stopped.
        /// </summary>
        public static void Main()
        {
            Console.WriteLine(Instrument.Start());
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
