namespace Lantedor.ServiceModel.ServiceInterfaces
{
    /// <summary>The sets of assemblies a service domain may load its services from.</summary>
    public static class AssemblySet
    {
        /// <summary>The server's own assemblies.</summary>
        public const string DefaultId = "Default";
    }
}
