namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes
{
    /// <summary>
    /// The result pane the cardholder and visitor management pages name from the common panes: the one the credential
    /// management page declares (details or tiles of the presenter's results), which serves any entity page.
    /// </summary>
    public class RightPane : Credential.Management.Panes.RightPane
    {
    }
}
