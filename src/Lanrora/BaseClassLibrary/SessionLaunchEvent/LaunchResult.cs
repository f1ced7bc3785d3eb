namespace Lanrora.BaseClassLibrary.SessionLaunchEvent
{
    public enum EventType { Start, End, Error };

    /// <summary>
    /// LaunchResult enum string is sent as value to Analytics
    /// Ensures that corresponding changes are incorporated on any change of below enum
    /// Location in AnalyticsDB - "AnalyticsDB\Launch.cs" function LaunchResultType(LaunchResult result) 
    /// </summary>
    public enum LaunchResult
    {
        Success,
        MissingSoftware,
        CouldNotFindStore,
        CouldNotContactStore,
        NoCredentials,
        Error,
        Cancelled,
        NotDownloaded,
        CertificateError,
        PassthroughClientError,
        AppRemoved,
        UnavailableDesktop,
        NotLicensed,
        CouldNotConnectToWorkstation,
        WorkstationInMaintenance,
        SessionLimitExceeded,
        AuthProtocolError,
        IcaFileDownloadStart
    }
}
