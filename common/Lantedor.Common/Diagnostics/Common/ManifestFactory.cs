namespace Lantedor.Diagnostics.Common
{
    /// <summary>Makes the diagnostic manifests of a kind.</summary>
    public class ManifestFactory
    {
        public Manifest Create(ManifestType type)
        {
            return new Manifest { Type = type };
        }
    }
}
