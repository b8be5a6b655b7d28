namespace Lantedor.Platform.Interfaces.Services.UnitEnrollment
{
    /// <summary>
    /// Lantedor.Platform.Interfaces.Services.UnitEnrollment: the code imports the namespace without using a type of it, so it holds only this documentation
    /// class (the usual NamespaceDoc convention).
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
