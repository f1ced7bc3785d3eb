using System.Threading.Tasks;

namespace Lanrora.BaseClassLibrary.IWS
{
    /// <summary>
    /// Interface for inter process communication 
    /// </summary>
    internal interface IComunication
    {
        /// <summary>
        /// Connect to the specified process
        /// </summary>
        /// <returns>Returns object of type string</returns>
        Task<string> ConnectAsync();

        /// <summary>
        /// Disconnects the above URL
        /// </summary>
        void Disconnect();
    }
}
