namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>
    /// The status codes of RTSP responses: those of RFC 2326, and the platform's own in the 46x/47x
    /// and 55x ranges that no RFC assigns.
    /// </summary>
    public enum RtspResponseStatusCodes
    {
        OK = 200,
        Success_OK = 200,
        Found = 302,
        SeeOther = 303,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        ClientError_NotFound = 404,
        RequestTimeout = 408,
        LengthRequired = 411,
        SessionNotFound = 454,
        UnsupportedTransport = 461,
        CameraNotFound = 470,
        NoVideoSequenceAvailable = 471,
        RecordingInProgress = 472,
        LiveMediaSubsessionUnavailable = 473,
        RedirectionFailure_InvalidStreamOwner = 474,
        FedRouteFailure = 475,
        FedOriginatorRouteFailure = 476,
        FedPeerNotSecure = 477,
        InternalServerError = 500,
        NotImplemented = 501,
        ServiceUnavailable = 503
    }
}
