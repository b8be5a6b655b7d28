// Written from its callers (the cardholder creator's identity tab initializes and disposes it): the part of the tab
// where a credential is assigned to the cardholder. Its XAML was not shipped; the assigning itself runs through the
// cardholder creator's credentials tab and its presenter, so this control holds only the workspace it is given.
using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Identity
{
    public class AssignCredential : UserControl, IDisposable
    {
        public IWorkspace Workspace { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public void Dispose()
        {
            Workspace = null;
        }
    }
}
