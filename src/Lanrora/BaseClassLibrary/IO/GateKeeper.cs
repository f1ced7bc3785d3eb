using System;
using System.Threading;

namespace Lanrora.BaseClassLibrary.IO
{
    /// <summary>
    /// Gate Keeper introduces a mechanism to wait until an event is completed.
    /// This can be used to wait until an INI file reading process is completed.
    /// </summary>
    public class GateKeeper : IDisposable
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="mutexName">
        /// Name of the mutex shared between processes.
        /// </param>
        public GateKeeper (string mutexName)
        {
            try
            {
                mutex = Mutex.OpenExisting(mutexName);
                mutex.WaitOne();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                mutex = new Mutex(false, mutexName);
                mutex.WaitOne();
            }
        }

        ~GateKeeper()
        {
            try
            {
                mutex.ReleaseMutex();
            }
            catch (ApplicationException)
            {
                // Only the owning thread can release the mutex; it is abandoned when that thread ends.
            }
            mutex.Dispose();
        }

        /// <summary>
        /// Use this method to close all resources manually
        /// </summary>
        public void Dispose()
        {
            mutex.ReleaseMutex();
            mutex.Dispose();
            GC.SuppressFinalize(this);
        }

        // Private members
        private Mutex mutex;
    }
}
