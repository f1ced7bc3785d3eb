using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Interop;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.Interop
{
    /// <summary>
    /// Interface to be used for dotnet and WS interop for analytics
    /// </summary>
    public interface IAnalyticsSrv
    {
        void UpdateToken(string SRID, string eventHubEndpoint, string eventHubToken);
    }

    /// <summary>
    /// Interface for out-of-process WPF-protocol server to communcate with ctxanalytics.exe
    /// which is also another out-of-process service. This Interface represents ctxanalytics
    /// COM to be compatible for dot-net app
    /// </summary>
    [Guid("19D89167-2CFF-44E9-8567-C506EB9DBB95")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IGalretiaAnalyticsSrv
    {
        /// <summary>
        /// Sends an event payload to GALRETIA analytics server
        /// </summary>
        /// <param name="payload">Payload to be sent</param>
        void SendEvent(string payload);

        /// <summary>
        /// Function to update GALRETIA analytics model with SRID,EventHubEndpoint and
        /// EventHubToken
        /// </summary>
        /// <param name="SRID">SR ID value for GALRETIA analytics model</param>
        /// <param name="eventHubEndpoint">GALRETIA analytics model EventHubEndpoint</param>
        /// <param name="eventHubToken">GALRETIA analytics model EventHubToken</param>
        void UpdateToken(string SRID, string eventHubEndpoint, string eventHubToken);
    }

    public static class Ole32
    {
        public const int CLSCTX_LOCAL_SERVER = 4;
        [DllImport("Ole32")]
        internal static extern int CoCreateInstance(
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
                IntPtr pUnkOuter,
                uint dwClsContext,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid,
                [MarshalAs(UnmanagedType.IUnknown), Out] out object ppv);
    }
}
