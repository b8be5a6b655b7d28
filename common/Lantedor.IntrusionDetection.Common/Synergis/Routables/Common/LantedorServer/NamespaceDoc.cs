namespace Lantedor.Synergis.Routables.Common.LantedorServer
{
    /// <summary>
    /// Lantedor.Synergis.Routables.Common.LantedorServer: 043's staging view model imports the namespace without
    /// using a type of it, so it holds only this documentation class (the usual NamespaceDoc convention). It stands
    /// here, not in Lantedor.Common, where a Lantedor.Synergis.Routables.Common namespace would hide
    /// Lantedor.Synergis.Common from the routables' own files.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
