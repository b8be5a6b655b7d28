namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The unit's database files, as they are built on this server and dumped from the unit.</summary>
    public enum ConfigurationFile
    {
        IdentificationDatabase,
        AccessDatabase,
        FormatFile,
        CardSetFile,
        DumpIdentificationDatabase,
        DumpAccessDatabase,
    }
}
