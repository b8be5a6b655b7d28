namespace LanleZa.DigiprynSdk
{
    // Written from DigiprynSdkClient, the only caller; declared nowhere in the first commit.

    /// <summary>
    /// The network protocol the SDK talks to the server with (passed in PVDLL_S_Connect).
    /// </summary>
    internal enum CAST_Type_Protocol
    {
        SOAP
    }

    /// <summary>
    /// A camera's state in PVDLL_S_System_Parameters.uiVideoState: Disabled, Enabled, Error.
    /// </summary>
    internal enum GeCAST_Channel_Status
    {
        STATUS_OFF,
        STATUS_ON,
        STATUS_ERROR
    }
}
