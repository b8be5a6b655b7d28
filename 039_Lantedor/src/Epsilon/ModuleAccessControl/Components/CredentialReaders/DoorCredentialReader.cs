#region

using System;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Sentinel.Resources;
using UIElement = System.Windows.UIElement;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Components.CredentialReaders
{
    /// <summary>
    /// This component is an ICredentialReader, and is capable of aggregating credentials from other sources (controls or CredentialReaders),
    /// and can broadcast credentials via the CredentialRetrieved event.
    /// </summary>
    public sealed class DoorCredentialReader : ComponentBase, ICredentialReader
    {
        #region Fields

        // ReSharper disable once InconsistentNaming
        private DoorCredentialReaderView m_view;

        #endregion

        #region Properties

        /// <summary>
        /// Gets if the component is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // The reader is invalid until CreateView has built a view.
                return m_view != null && m_view.IsValid;
            }
        }

        /// <summary>
        /// Gets the component name.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(297); }
        }

        /// <summary>
        /// Gets or sets current operation mode of the credential reader.
        /// </summary>
        public CardEntryControlType OperationMode
        {
            // Without a view, Both is reported and any set is dropped, so a mode set before
            // CreateView is lost.
            get { return m_view != null ? m_view.OperationMode : CardEntryControlType.Both; }
            set
            {
                if (m_view != null)
                {
                    m_view.OperationMode = value;
                }
            }
        }

        /// <summary>
        /// Gets the priority used when sorting multiple instances of the control.
        /// </summary>
        public int Priority
        {
            // Fixed priority used to order this reader against other instances.
            get { return 200; }
        }

        /// <summary>
        /// Gets or sets if the credential reader should be in read-only mode.
        /// </summary>
        public bool ReadOnlyMode { get; set; }

        /// <summary>
        /// Gets the component type.
        /// </summary>
        public override Guid Type
        {
            get { return Lantedor.Synergis.Common.Interfaces.Components.Components.CredentialReader; }
        }

        /// <summary>
        /// Returns the component unique identifier.
        /// </summary>
        public override Guid UniqueId
        {
            // This identifier is fixed, so every instance reports the same one.
            get { return new Guid("{2CDB1A0D-FD0D-47E5-9EEB-16D78F869A1B}"); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Credentials retrieved.
        /// </summary>
        public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

        #endregion

        #region Methods

        /// <summary>
        /// Dispose the component.
        /// </summary>
        /// <param name="disposing">True if currently disposing, False if actually finalizing.</param>
        protected override void Dispose(bool disposing)
        {
            // The view is released after the base dispose runs; Deactivate first detaches the
            // handler so the view no longer calls back into this component.
            base.Dispose(disposing);

            if (m_view != null)
            {
                Deactivate();
                m_view.Dispose();
                m_view = null;
            }
        }

        /// <summary>
        /// Raised when the inner view has retrieved a credential.
        /// </summary>
        private void OnCredentialRetrieved(object sender, CredentialEntryEventArgs e)
        {
            FireCredentialRetrievedEvent(sender, e);
        }

        #endregion

        #region ICredentialReader Members

        /// <summary>
        /// Activate the reader.
        /// </summary>
        public void Activate()
        {
            if (m_view != null)
            {
                // Each Activate adds another handler, so calling it twice without Deactivate
                // raises CredentialRetrieved twice per credential.
                m_view.CredentialRetrieved += OnCredentialRetrieved;
                m_view.Activate();
            }
        }

        /// <summary>
        /// Called by the container when the component needs to show it's UI.
        /// </summary>
        /// <returns>UserControl</returns>
        public UIElement CreateView()
        {
            if (m_view != null)
            {
                // An earlier view is disposed but not deactivated, so a handler attached by
                // Activate stays on it.
                m_view.Dispose();
            }

            m_view = new DoorCredentialReaderView();
            // The new view is not activated here; Activate must be called again to receive
            // credentials.
            m_view.Initialize(Workspace);
            return m_view;
        }

        /// <summary>
        /// Deactivate the reader.
        /// </summary>
        public void Deactivate()
        {
            if (m_view != null)
            {
                m_view.CredentialRetrieved -= OnCredentialRetrieved;
                m_view.Deactivate();
            }
        }

        /// <summary>
        /// Returns the credential found by this credential reader, or null if there is no view.
        /// </summary>
        public ICredential GetCredential()
        {
            if (m_view != null)
            {
                // Returns only the Credential part of what the view reports.
                return m_view.GetCredential().Credential;
            }

            return null;
        }

        /// <summary>
        /// Fires the CredentialRetrieved event.
        /// </summary>
        /// <param name="sender">Sender of the credential.</param>
        /// <param name="args">Arguments of the event.</param>
        public void FireCredentialRetrievedEvent(object sender, CredentialEntryEventArgs args)
        {
            // Checked for null because the event has no subscribers until a handler is added.
            if (CredentialRetrieved != null)
            {
                CredentialRetrieved(sender, args);
            }
        }

        /// <summary>
        /// Returns true if the operation mode is supported by the reader.
        /// </summary>
        public bool SupportsOperationMode(CardEntryControlType operationMode)
        {
            // Every operation mode is reported as supported.
            return true;
        }
        #endregion
    }
}
