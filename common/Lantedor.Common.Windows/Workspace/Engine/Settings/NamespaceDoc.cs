namespace Lantedor.Epsilon.Common.Interfaces.Workspace.Engine.Settings
{
    /// <summary>
    /// Lantedor.Epsilon.Common.Interfaces.Workspace.Engine.Settings: the workspace engine's
    /// settings. 049's designer tools (EntityBrowserPopup, DesignerToolCategory) import the namespace
    /// without using a type of it, so it holds only this documentation class (the usual NamespaceDoc
    /// convention).
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
