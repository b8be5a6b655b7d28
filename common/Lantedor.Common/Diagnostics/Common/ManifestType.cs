namespace Lantedor.Diagnostics.Common
{
    /// <summary>Whose files a diagnostic manifest lists.</summary>
    public enum ManifestType
    {
        Service = 0,
        Server,
    }
}
