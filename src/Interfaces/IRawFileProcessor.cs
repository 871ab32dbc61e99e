/*
 * Declares one asynchronous operation that processes a file as described by a FileProcConfig.
 */
using L200XLibrary.Models;
using System.Threading.Tasks;

namespace L200XLibrary.Interfaces
{
    public interface IRawFileProcessor
    {
        Task ProcessFile(FileProcConfig options);
    }
}
