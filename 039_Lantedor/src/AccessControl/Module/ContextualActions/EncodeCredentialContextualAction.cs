/*
 * Offers one action that encodes a single selected credential with a credential encoder picked
 * from a split menu. Initialize fills the menu from the workspace's credential encoder components
 * in Priority order and restores the choice stored in workspace options. OnMenuItemClick changes
 * and stores that choice. CanExecute and Execute both depend on the m_selectedCredentialEncoder
 * field that those two methods set. Until an encoder is selected, CanExecute is false and Execute
 * returns false.
 */
namespace Lantedor.AccessControl.Module.ContextualActions
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Lantedor.AccessControl.Interfaces.Components;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Components;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

    /// <summary>
    /// Contextual action to encode a credential.
    /// </summary>
    [ContextualAction(165, "{D368524A-19E4-4021-B135-67EFBBA43C6E}")]
    public sealed class EncodeCredentialContextualAction : CommonTaskContextualAction
    {
        /// <summary>
        /// The encoder that Execute uses. Initialize sets it from the stored option or a fallback,
        /// and a menu click replaces it; it stays null while no encoder component is found.
        /// </summary>
        private ICredentialEncoder m_selectedCredentialEncoder;

        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("{5d727722-8222-4740-961d-aaa9be7ac37e}");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodeCredentialContextualAction"/> class.
        /// </summary>
        public EncodeCredentialContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.CredentialEncoder);
            // A fixed label that Initialize and OnMenuItemClick replace with the selected
            // encoder's name once one is found.
            Name = "Encode";
        }

        /// <summary>
        /// Handles a click on a split-menu item built by Initialize; each item's Tag holds its
        /// encoder, so the clicked item's Tag becomes the selection.
        /// </summary>
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                // A Tag that is not an ICredentialEncoder sets the field to null, which turns
                // CanExecute and Execute off until another item is clicked.
                m_selectedCredentialEncoder = item.Tag as ICredentialEncoder;
                if (m_selectedCredentialEncoder != null && Workspace != null)
                {
                    Name = m_selectedCredentialEncoder.Name;
                    // Storing the UniqueId under this key lets Initialize pick the same encoder
                    // the next time it runs; the label and the option change only when a workspace
                    // is present.
                    Workspace.Options["CredentialEncoder"]["SelectedCredentialEncoder"] = m_selectedCredentialEncoder.UniqueId;
                }
            }
        }

        /// <summary>
        /// Determines whether the contextual action can be executed
        /// </summary>
        /// <param name="context">The context of the action</param>
        /// <returns>True, if it can be executed, otherwise false</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            // Needs exactly one selected entity, of type Credential, plus a selected encoder; the
            // null test comes before Count so a null selection is never counted. For example, two
            // selected credentials give false.
            return base.CanExecute(context)
                && context.SelectedEntities != null
                && context.SelectedEntities.Count == 1
                && m_selectedCredentialEncoder != null
                && GetEntityType(context) == EntityType.Credential;
        }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <param name="context">Context of the action</param>
        /// <returns>True if already handled, otherwise false</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            // Returns true whenever an encoder is selected, even when the selection is not a
            // single entity or the credential does not load, so the call counts as handled without
            // encoding anything.
            if (m_selectedCredentialEncoder != null)
            {
                if (context.SelectedEntities != null && context.SelectedEntities.Count == 1)
                {
                    // Get the credential entity
                    var credentialEntity = Proxy.EntityManager.GetEntity<IBOCredential>(context.SelectedEntities[0]);

                    if (credentialEntity != null)
                    {
                        // Only the entity's Credential value is handed to the encoder.
                        m_selectedCredentialEncoder.Encode(credentialEntity.Credential);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes the action
        /// </summary>
        /// <param name="workspace">Workspace</param>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            // A fresh menu is built on each call, so a repeated Initialize replaces the old items
            // rather than adding to them.
            SplitMenu = new ContextMenu();

            var encoders = workspace.Components[Components.CredentialEncoder];
            if (encoders != null && encoders.Count > 0)
            {
                var savedEncoder = Guid.Empty;

                if (workspace.Options != null)
                {
                    savedEncoder = (Guid)workspace.Options["CredentialEncoder"]["SelectedCredentialEncoder"];
                }

                // Items are listed in ascending Priority. An encoder whose UniqueId matches the
                // stored value becomes the selection; if several match, the last one in this order
                // is kept.
                foreach (var encoder in encoders.OfType<ICredentialEncoder>().OrderBy(c => c.Priority))
                {
                    if (savedEncoder == encoder.UniqueId)
                    {
                        m_selectedCredentialEncoder = encoder;
                    }

                    var item = new MenuItem
                    {
                        Header = encoder.Name,
                        Tag = encoder
                    };

                    item.Click += OnMenuItemClick;
                    SplitMenu.Items.Add(item);
                }

                if (m_selectedCredentialEncoder == null)
                {
                    // With no stored match, this falls back to the collection's first entry in its
                    // own order, which the OrderBy above does not change; if that entry is not an
                    // ICredentialEncoder, the field stays null.
                    m_selectedCredentialEncoder = encoders[0] as ICredentialEncoder;
                }

                if (m_selectedCredentialEncoder != null)
                {
                    Name = m_selectedCredentialEncoder.Name;
                }
            }
        }
    }
}
