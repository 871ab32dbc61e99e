/*
 * Keeps an in-memory list of instrument connections addressed by position. Add always appends a
 * new serial-port connection, and Remove shifts later indices down by one.
 */
using System.Collections.Generic;

using L200XLibrary.Interfaces;

namespace L200XLibrary.Implementations {
    public class ConnectionRepository : IConnectionRepository {
        #region Fields
        private List<IInstrumentConnection> connections = new List<IInstrumentConnection>();
        #endregion

        #region Methods/Public
        public void Add() { connections.Add(new SerialPortConnection()); }
        public void Remove(int index) { connections.RemoveAt(index); }
        public IInstrumentConnection Get(int index) { return connections[index]; }
        #endregion
    }
}
