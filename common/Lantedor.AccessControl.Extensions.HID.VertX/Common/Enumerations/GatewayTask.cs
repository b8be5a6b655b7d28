namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    /// <summary>The controller's firmware tasks that a configuration change may require to restart.</summary>
    public enum GatewayTask
    {
        LOAD_COMPLETED,
        TCP_SOCKET_MONITOR,
        TCP_SOCKET_MANAGER,
        DB_DISTRIBUTION,
        DB_INDEX,
        DB_TMP_INDEX,
        IO_LINKER,
        RemoteSysLog,
    }
}
