/*
 * Connection states and the transport contract implemented by SerialPortConnection.
 */
namespace L200XLibrary.Interfaces
{
    public enum ConnectionStatus
    {
        Closed,
        Open,
        Initializing,
        /// <summary>
        /// Entered through SampleProgramIsRunning(true) after a confirmed GO; GetName still reports
        /// the port in this state.
        /// </summary>
        SampleProgramRunning
    }

    public interface IInstrumentConnection
    {
        #region Events

        event System.EventHandler StatusChanged;

        #endregion

        #region Properties

        ConnectionStatus Status { get; }

        #endregion

        #region Methods

        void Initialize();
        int Read(byte[] buffer, int offset, int numBytesToRead);
        string ReadLine();
        void Write(string str);
        void Write(byte[] bytes);

        string GetName();
        void Close();
        void SampleProgramIsRunning(bool isRunning);

        #endregion
    }
}
