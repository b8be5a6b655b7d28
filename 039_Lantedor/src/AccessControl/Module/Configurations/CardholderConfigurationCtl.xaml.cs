/*
 * Edits a cardholder's group memberships and credentials. Initialize sets up three entity pickers:
 * one for cardholder groups, plus a multi-select list and a combo box for credentials.
 * SubscribePresenter caches the presenter and hooks its Refreshed event, which refills the pickers
 * from the presenter. User changes in the pickers are written back to the presenter. Group changes
 * are first checked with CardholderGroupParentHelper.CanAddParent, and a rejected selection is
 * reported and restored while m_isUpdatingParents guards against re-entry.
 */
#nullable enable
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem.Simulation.LantedorProtocol;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;

namespace Lantedor.AccessControl.Module.Configurations
{
    /// <summary>
    /// Interaction logic for CardholderConfigurationCtl.xaml
    /// </summary>
    public partial class CardholderConfigurationCtl : ConfigurationSubPageView
    {
        /// <summary>
        /// Set only while a rejected group selection is being restored, so
        /// OnCardholderGroupsChanged ignores change notifications raised during that restore.
        /// </summary>
        private bool m_isUpdatingParents;
        /// <summary>
        /// Null until SubscribePresenter runs, or when the base Presenter is not a
        /// CardholderConfigurationCtlPresenter; each handler returns early in that case.
        /// </summary>
        private CardholderConfigurationCtlPresenter? m_presenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderConfigurationCtl"/> class.
        /// </summary>
        public CardholderConfigurationCtl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the unmanaged resources used by a control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The selector is nulled after disposal so a second Dispose(true) call skips it.
            if (disposing && m_imageSelector != null)
            {
                m_imageSelector.Dispose();
                m_imageSelector = null;
            }

            base.Dispose(disposing);
        }

        private void OnCardholderGroupsChanged(object sender, EventArgs e)
        {
            if (m_isUpdatingParents || m_presenter == null || m_presenter.Cardholder == null)
            {
                return;
            }

            // A cardholder with no group list is treated as an empty set so the set comparison
            // below still works.
            var originalSelection = m_presenter.Cardholder.CardholderGroups ?? new System.Collections.ObjectModel.ObservableCollection<Guid>();
            var currentSelection = m_selCardholderGroups.SelectedEntities;

            // Check if there's any changes
            if (!currentSelection.Except(originalSelection).Any() && !originalSelection.Except(currentSelection).Any())
            {
                // The comparison is set-based, so the same groups in another order count as no
                // change and nothing is written.
                return;
            }

            // Validate potential cycle
            bool cycleDetected = false;
            var childEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_presenter.Cardholder.Entity);
            // If the cardholder's own entity cannot be loaded, no check is possible and the
            // selection is not saved.
            if (childEntity == null) return;

            // Every selected group is checked, including ones already in the original selection;
            // groups that fail to load are skipped rather than rejecting the change.
            foreach (var parentId in currentSelection)
            {
                var parentEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(parentId);
                if (parentEntity == null) continue;

                // The first group for which CanAddParent returns false stops the loop; one
                // rejected group rejects the whole change.
                if (!CardholderGroupParentHelper.CanAddParent(childEntity, parentEntity))
                {
                    cycleDetected = true;
                    break;
                }
            }

            if (cycleDetected)
            {
                // Show warning
                EmoMessageBox.Show(
                    TLanguage.GetString(67108977), 
                    string.Empty, 
                    TLanguage.GetString(25), 
                    EmoMessageBoxImage.Warning);

                // Revert the selection
                m_isUpdatingParents = true;
                // currentSelection is the picker's own SelectedEntities collection, so clearing
                // and refilling it restores the original groups in the picker itself before
                // UpdateSelection is called.
                currentSelection.Clear();
                foreach (var id in originalSelection)
                    currentSelection.Add(id);
                m_selCardholderGroups.UpdateSelection();
                m_isUpdatingParents = false;

                return;
            }

            // An accepted change replaces the cardholder's group list with a new collection copied
            // from the picker's selection.
            m_presenter.Cardholder.CardholderGroups = new System.Collections.ObjectModel.ObservableCollection<Guid>(currentSelection);
        }

        private void OnCredentialsChanged(object sender, EventArgs e)
        {
            if (m_presenter == null)
            {
                return;
            }

            System.Collections.ObjectModel.ObservableCollection<Guid> credentialGuids;
            // Outside creation mode the multi-select list is the source; in creation mode only the
            // combo box's single selection is used, giving a one-element list.
            if (!m_presenter.IsCreationMode)
            {
                credentialGuids = new System.Collections.ObjectModel.ObservableCollection<Guid>(m_selCredentials.SelectedEntities);
            }
            else
            {
                 credentialGuids = new System.Collections.ObjectModel.ObservableCollection<Guid>();
                 credentialGuids.Add(m_cboCredential.SelectedEntity);
            }

            var newGuids = credentialGuids;
            var currentGuids = m_presenter.Credentials;

            // Example: current {A,B} and new {B,C} give missing {C} and unknown {A}, so the
            // presenter is updated; current {A,B} and new {B,A} give two empty arrays and the
            // presenter is left untouched.
            var missingCredentials = newGuids.Except(currentGuids).ToArray();
            var unknownCredentials = currentGuids.Except(newGuids).ToArray();

            if (missingCredentials.Any() || unknownCredentials.Any())
            {
                m_presenter.Credentials = newGuids;
            }
        }

        private void OnPresenterRefreshed(object sender, EventArgs eventArgs)
        {
            if (m_presenter == null)
            {
                return;
            }

            // The pickers are cleared and refilled from the presenter, replacing any unsaved
            // selection; a null group list becomes empty.
            m_selCardholderGroups.SelectedEntities.Clear();
            m_selCardholderGroups.SelectedEntities.AddRange(m_presenter.Cardholder.CardholderGroups?.ToArray() ?? Array.Empty<Guid>());
            m_selCredentials.SelectedEntities.Clear();
            m_selCredentials.SelectedEntities.AddRange(m_presenter.Credentials.ToArray());
            // The combo box shows the first credential, or Guid.Empty when the presenter has none.
            m_cboCredential.SelectedEntity = m_presenter.Credentials.FirstOrDefault();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The image selector needs the workspace before use.
            m_imageSelector.Initialize(Workspace);

            // Each picker gets the workspace, then its type lists are cleared and set to one
            // entity type before Refresh, so only cardholder groups (or credentials) are listed
            // and selectable.
            m_selCardholderGroups.Initialize(Workspace);
            m_selCardholderGroups.EntityTypes.Clear();
            m_selCardholderGroups.SelectableEntityTypes.Clear();
            m_selCardholderGroups.EntityTypes.Add(EntityType.CardholderGroup);
            m_selCardholderGroups.SelectableEntityTypes.Add(EntityType.CardholderGroup);
            m_selCardholderGroups.Refresh();

            m_selCredentials.Initialize(Workspace);
            m_selCredentials.EntityTypes.Clear();
            m_selCredentials.SelectableEntityTypes.Clear();
            m_selCredentials.EntityTypes.Add(EntityType.Credential);
            m_selCredentials.SelectableEntityTypes.Add(EntityType.Credential);
            m_selCredentials.Refresh();

            m_cboCredential.Initialize(Workspace);

            m_cboCredential.EntityTypes.Clear();
            m_cboCredential.SelectableEntityTypes.Clear();

            m_cboCredential.EntityTypes.Add(EntityType.Credential);
            m_cboCredential.SelectableEntityTypes.Add(EntityType.Credential);
            // The combo box is set up like the lists, with AutoDetermineMode called after its
            // types are set and before Refresh.
            m_cboCredential.AutoDetermineMode();
            m_cboCredential.Refresh();

        }

        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            // A presenter of any other type leaves m_presenter null, so no Refreshed handler is
            // attached.
            m_presenter = Presenter as CardholderConfigurationCtlPresenter;

            if (m_presenter != null)
            {
                m_presenter.Refreshed += OnPresenterRefreshed;
            }

        }

        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();
            if (m_presenter != null)
            {
                // m_presenter is not cleared here, so the change handlers can still reach it after
                // unsubscribing.
                m_presenter.Refreshed -= OnPresenterRefreshed;
            }

        }
    }
}
