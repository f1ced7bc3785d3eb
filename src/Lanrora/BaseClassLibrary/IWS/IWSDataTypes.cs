/*
 * Holds a server URL and hub name as two settable strings.
 */
namespace Lanrora.BaseClassLibrary.IWS
{
    public class IWSDataTypes
    {
        public string ServerUrl { get; set; }
        public string HubName { get; set; }
    }
}
