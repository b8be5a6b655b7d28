/*
 * Lists the reasons enrollment of a unit, or a connection to one, can fail. The members take
 * implicit values from zero in declaration order, so inserting one shifts every later value.
 */
namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    /// <summary>Why enrolling or connecting a controller failed, as the creation report shows it.</summary>
    public enum VertXManualEnrollmentErrors
    {
        /// <summary>
        /// As the first member it has value zero, so a default-initialized field of this type reads
        /// as NoError.
        /// </summary>
        NoError,
        Connection_Failure,
        AuthenticationFailure,
        Unit_Unreachable,
        Invalid_MAC_address,
        Invalid_Connection_Info,
        Configfile_Send_Error,
        EnrollStatus_General,
        Failure_Internal_Id,
        CommHostFileNotRetrieved,
        CommCfgFileNotRetrieved,
        DhcpBroadcastMessageFailure,
        SecureModeNotAvailable,
        EEPROM_NOT_UP_TO_DATE,
        Network_Connection_lost,
        WrongBoardTypeUsed,
        InvalidUnitFirmware,
        UnitNotConnected,
        ErrorRetrievingGatewayInformation,
        UnitTimeInvalid,
    }
}
