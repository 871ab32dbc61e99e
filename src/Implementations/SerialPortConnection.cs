/*
 * Adapts a System.IO.Ports.SerialPort to IInstrumentConnection. Initialize locates the instrument
 * through SQComms.SearchForInstrument and then records whether a port was found. Every assignment
 * to Status raises StatusChanged, so listeners see Initializing, then Open or Closed. Read,
 * ReadLine and Write pass straight through to Port.
 */
using System;
using System.IO.Ports;
using L200XLibrary.Interfaces;
using AlvaLix;

namespace L200XLibrary.Implementations
{
    public class SerialPortConnection : IInstrumentConnection
    {
        #region Events
        public event EventHandler StatusChanged;
        #endregion

        #region Properties
        private ConnectionStatus _status;
        public ConnectionStatus Status
        {
            get { return _status; }
            // The private setter raises StatusChanged on every assignment, including repeats of
            // the same value. Handlers run synchronously on the thread that set it.
            private set
            {
                _status = value;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Public Methods
        public void Initialize()
        {
            // Holding the lock on this object keeps Initialize from overlapping other callers that
            // lock the same connection.
            lock (this)
            {
                Status = ConnectionStatus.Initializing;

                // The old port is closed and disposed before searching. Any exception is
                // swallowed, including the one thrown when Port is still null on the first call.
                try
                {
                    Port.Close();
                    Port.Dispose();
                }
                catch { }
                string preferredComPort;

                // With auto-search on, the search starts from the last port that worked; otherwise
                // it uses the user-selected port.
                if (L200XConfigurationSettings.AutoSearch)
                    preferredComPort = L200XConfigurationSettings.LastComPort;
                else
                    preferredComPort = L200XConfigurationSettings.UserSetCom;

                // The search replaces Port through out and may change preferredComPort through
                // ref. That value is then saved as the last working port.
                if (SQComms.SearchForInstrument(out Port, new int[] { L200XConfigurationSettings.BaudRate }, ref preferredComPort, L200XConfigurationSettings.AutoSearch, new string[] { L200XConfigurationSettings.CommandPrompt }, new string[] { L200XConfigurationSettings.SleepingString }))
                {
                    // Read and ReadLine throw TimeoutException if nothing arrives within 4000 ms.
                    Port.ReadTimeout = 4000;
                    L200XConfigurationSettings.LastComPort = preferredComPort;
                
                    Status = ConnectionStatus.Open;
                    return;
                }

                // Reached only when the search fails; Port may not point to a usable port in this
                // state.
                Status = ConnectionStatus.Closed;
            }
        }
        #endregion

        #region Concrete IInstrumentConnection Members
        /// <summary>
        /// This public field is reassigned by Initialize, so references taken earlier can point to
        /// a disposed port.
        /// </summary>
        public SerialPort Port;

        public void Close()
        {
            // Status is set before closing, so handlers see Closed even if Close or Dispose then
            // throws.
            Status = ConnectionStatus.Closed;
            Port.Close();
            Port.Dispose();
        }

        public string GetName()
        {
            string result = "";
            // Returns the port name only while Open or SampleProgramRunning, and an empty string
            // in every other state.
            if (Status == ConnectionStatus.Open || Status == ConnectionStatus.SampleProgramRunning)
            {
                result = Port.PortName;
            }
            return result;
        }

        public int Read(byte[] buffer, int offset, int numBytesToRead)
        {
            return Port.Read(buffer, offset, numBytesToRead);
        }

        public string ReadLine()
        {
            return Port.ReadLine();
        }

        public void Write(string str)
        {
            // Unread input is thrown away before each string write, so the next read sees only
            // text that arrives after this command. The byte overload does not do this.
            Port.DiscardInBuffer();
            Port.Write(str);
        }

        public void Write(byte[] bytes)
        {
            Port.Write(bytes, 0, bytes.Length);
        }

        public void SampleProgramIsRunning(bool isRunning)
        {
            // Passing false always sets Open, whatever the status was before the program started.
            Status = isRunning ? ConnectionStatus.SampleProgramRunning : ConnectionStatus.Open;
        }
        #endregion
    }
}
