/*
 * Index-addressed store of instrument connections; Add takes no argument, and Get and Remove use
 * an integer index.
 */
using System;

namespace L200XLibrary.Interfaces
{
    public interface IConnectionRepository
    {
        #region Methods

        void Add();
        IInstrumentConnection Get(Int32 index);
        void Remove(Int32 index);

        #endregion
    }
}
