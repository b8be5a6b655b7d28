// Written from its caller in 043 (the module's start registers it among the workspace's services): the dialogs the
// intrusion kit's plug-ins (042) ask the client for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Ddk.Services;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls;

namespace Lantedor.IntrusionDetection.Module.Services
{
    /// <summary>Shows the kit's plug-ins the workspace's entity browser and message boxes.</summary>
    public class DialogService : IDialogService
    {
        private IWorkspace m_workspace;

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        public List<Guid> ShowCardholderBrowserDialog(IEnumerable<Guid> excludedEntities, SelectionMode selectionMode)
        {
            return ShowBrowserDialog(EntityType.Cardholder, excludedEntities, selectionMode);
        }

        public Guid? ShowCardholderBrowserDialog(IEnumerable<Guid> excludedEntities)
        {
            List<Guid> selected = ShowBrowserDialog(EntityType.Cardholder, excludedEntities, SelectionMode.Single);
            return selected.Count > 0 ? selected[0] : (Guid?)null;
        }

        public List<Guid> ShowUserBrowserDialog(IEnumerable<Guid> excludedEntities, SelectionMode selectionMode)
        {
            return ShowBrowserDialog(EntityType.User, excludedEntities, selectionMode);
        }

        public void ShowInformation(string principalText, string informationText, string actionText)
        {
            EmoMessageBox.Show(principalText, informationText, actionText, null, EmoMessageBoxImage.Information, EmoMessageBoxInput.Yes);
        }

        /// <summary>The entities of the type the user picked, the excluded ones left out; empty when the dialog is cancelled.</summary>
        private List<Guid> ShowBrowserDialog(EntityType entityType, IEnumerable<Guid> excludedEntities, SelectionMode selectionMode)
        {
            using (var dialog = new EntityBrowserDlg())
            {
                dialog.Initialize(m_workspace);
                dialog.EntityTypes.Add(entityType);
                dialog.SelectionMode = selectionMode;
                if (dialog.ShowDialog() != true)
                {
                    return new List<Guid>();
                }

                var excluded = new HashSet<Guid>(excludedEntities ?? Enumerable.Empty<Guid>());
                return dialog.SelectedEntities.Where(guid => !excluded.Contains(guid)).ToList();
            }
        }
    }
}
