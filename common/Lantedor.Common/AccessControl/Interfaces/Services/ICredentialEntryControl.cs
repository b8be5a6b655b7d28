// Written from its callers (039's credential pages, 040's credential filter): a control in which a credential is
// entered or chosen, in the mode its caller sets.
namespace Lantedor.AccessControl.Interfaces.Services
{
    public interface ICredentialEntryControl
    {
        CardEntryControlType OperationMode { get; set; }
    }
}
