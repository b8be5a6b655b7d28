/*
 * Code-behind for a configuration page with two editable lists: credential print reasons (plain
 * strings) and custom card formats. Routed command handlers decide whether a command is enabled
 * from the load state, the read-only flag and the current selection. When a command runs, they
 * either open a string dialog or pass the selected items to the presenter, which owns the data and
 * makes every change. The presenter field is set in Initialize, so handlers that use it depend on
 * Initialize having run. The card format list's ItemsSource is watched so that each new source
 * gets a filter that hides deleted items, and that watch is removed in Dispose.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Sentinel.Resources;
using Lantedor.Themes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Interaction logic for AccessControlPropertyPage.xaml
    /// </summary>
    public partial class AccessControlPropertyPage : ConfigurationSubPageView
    {
        #region Fields

        /// <summary>
        /// Typed copy of the base Presenter, assigned in Initialize and null before then.
        /// </summary>
        private AccessControlPropertyPagePresenter m_presenter;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public AccessControlPropertyPage()
        {
            InitializeComponent();
            // ItemsSource has no change event of its own, so a property-descriptor subscription is
            // used; every replacement of the source reaches OnItemsSourceChanged, which reattaches
            // the filter.
            TypeDescriptor.GetProperties(m_lvCustomCardFormats)["ItemsSource"].AddValueChanged(m_lvCustomCardFormats, OnItemsSourceChanged);
        }
        #endregion

        #region Methods

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Undoes the constructor's subscription, only on explicit disposal.
                TypeDescriptor.GetProperties(m_lvCustomCardFormats)["ItemsSource"].RemoveValueChanged(m_lvCustomCardFormats, OnItemsSourceChanged);
            }
        }
        #endregion

        #region Event handlers

        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Add is enabled whenever the page is loaded, whatever the read-only flag or the
            // selection.
            e.CanExecute = IsLoaded;
            e.Handled = true;
        }

        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The toolbar passed as the parameter identifies the target list through its Content;
            // without it the command does nothing.
            var editableListToolbar = e.Parameter as EditableListToolbar;
            if (editableListToolbar != null)
            {
                var listBox = (ListBox)editableListToolbar.Content;
                if (listBox == m_lbPrintReasons)
                {
                    using (AddStringDlg dlg = new AddStringDlg())
                    {
                        dlg.Owner = m_presenter.Workspace.ActiveMonitor.Window;
                        dlg.Title = TLanguage.GetString(8866);
                        dlg.Mode = DialogMode.Add;
                        dlg.Exceptions.AddRange(m_presenter.CredentialRequestReasons);
                        if (dlg.ShowDialog() == true)
                        {
                            m_presenter.AddCredentialRequestPrintReason(dlg.ValueText);
                        }
                    }
                }
                else if (listBox == m_lvCustomCardFormats)
                {
                    // A null item with true starts a new card format; the Edit path passes the
                    // selected item with false.
                    m_presenter.EditCustomCardFormat(null, true);
                }
            }
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Only the card format list's selection is checked. Before the page is loaded,
                // CanExecute keeps its default of false.
                e.CanExecute = (!ControlBehavior.GetIsReadOnly(this) && m_lvCustomCardFormats.SelectedItems.Count > 0);
            }
            e.Handled = true;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied first, so the presenter receives a fixed list instead of the
            // live SelectedItems collection.
            List<AccessControlPropertyPagePresenter.CustomCardFormatItem> customCardFormats = new List<AccessControlPropertyPagePresenter.CustomCardFormatItem>();
            foreach (var i in m_lvCustomCardFormats.SelectedItems)
            {
                customCardFormats.Add((AccessControlPropertyPagePresenter.CustomCardFormatItem)i);
            }

            m_presenter.DeleteCustomCardFormats(customCardFormats);
        }

        private void OnCommandDeleteReasonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Unlike card format deletion, removing reasons does not check the read-only flag.
                e.CanExecute = m_lbPrintReasons.SelectedItems.Count > 0;
            }
            e.Handled = true;
        }

        private void OnCommandDeleteReasonExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var removedItems = new List<string>();
            foreach (var i in m_lbPrintReasons.SelectedItems)
            {
                removedItems.Add((string)i);
            }
            m_presenter.RemoveCredentialRequestPrintReason(removedItems);
        }

        private void OnCommandEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit requires exactly one selected item in the list named by the toolbar; in
            // read-only mode, or with no toolbar, it stays disabled.
            if (!ControlBehavior.GetIsReadOnly(this))
            {
                var editableListToolbar = e.Parameter as EditableListToolbar;
                if (editableListToolbar != null)
                {
                    var listBox = (ListBox)editableListToolbar.Content;
                    e.CanExecute = listBox.SelectedItems.Count == 1;
                }
            }
            e.Handled = true;
        }

        private void OnCommandEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var editableListToolbar = e.Parameter as EditableListToolbar;
            if (editableListToolbar != null)
            {
                var listBox = (ListBox)editableListToolbar.Content;
                if (listBox == m_lbPrintReasons)
                {
                    using (AddStringDlg dlg = new AddStringDlg())
                    {
                        // The old text both fills the dialog and tells the presenter which reason
                        // to replace.
                        string originalText = m_lbPrintReasons.SelectedItem as string;

                        dlg.Owner = m_presenter.Workspace.ActiveMonitor.Window;
                        dlg.Title = TLanguage.GetString(8865);
                        dlg.ValueText = originalText;
                        dlg.Mode = DialogMode.Edit;
                        dlg.Exceptions.AddRange(m_presenter.CredentialRequestReasons);

                        if (dlg.ShowDialog() == true)
                        {
                            m_presenter.EditCredentialRequestPrintReason(originalText, dlg.ValueText);
                        }
                    }
                }
                else if (listBox == m_lvCustomCardFormats)
                {
                    // SelectedItem is cast directly, which relies on CanExecute having ensured a
                    // single selection.
                    m_presenter.EditCustomCardFormat((AccessControlPropertyPagePresenter.CustomCardFormatItem)m_lvCustomCardFormats.SelectedItem, false);
                }
            }
            e.Handled = true;
        }


        private void OnItemsSourceChanged(object sender, EventArgs e)
        {
            // The default view is shared by every binding to the same source, so the filter
            // affects all of them; a null ItemsSource yields no view and no filter.
            var view = System.Windows.Data.CollectionViewSource.GetDefaultView(m_lvCustomCardFormats.ItemsSource);
            if (view != null)
            {
                // Deleted formats remain in the source collection but disappear from the list
                // until they are saved or restored.
                view.Filter = new Predicate<object>(FilterCriteria);
            }
        }

        private void OnMoveDownCardRequestReasonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With four reasons, indices 0 to 2 can move down; index 3 is the last, and -1
            // (nothing selected) fails the first test. Selecting more than one item disables the
            // command.
            e.CanExecute = m_lbPrintReasons.SelectedIndex >= 0 && m_lbPrintReasons.SelectedIndex < m_lbPrintReasons.Items.Count - 1 && m_lbPrintReasons.SelectedItems.Count == 1;
            e.Handled = true;
        }

        private void OnMoveDownCardRequestReasonExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The presenter finds the reason by its text, not by its index.
            m_presenter.MoveDownCardRequestReason(m_lbPrintReasons.SelectedItem as string);
        }

        private void OnMoveUpCardRequestReasonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Index 0 cannot move up; -1 and multiple selections are rejected too.
            e.CanExecute = m_lbPrintReasons.SelectedIndex > 0 && m_lbPrintReasons.SelectedItems.Count == 1;
            e.Handled = true;
        }

        private void OnMoveUpCardRequestReasonExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.MoveUpCardRequestReason(m_lbPrintReasons.SelectedItem as string);
        }

        #endregion

        #region Protected Methods

        protected override void Initialize()
        {
            base.Initialize();
            // Throws if the base Presenter is a different type; every handler that uses
            // m_presenter depends on this cast.
            m_presenter = (AccessControlPropertyPagePresenter)Presenter;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Static view filter: anything that is not a CustomCardFormatItem is hidden, and so are
        /// items whose state is Deleted.
        /// </summary>
        private static bool FilterCriteria(object item)
        {
            var customCardItem = item as AccessControlPropertyPagePresenter.CustomCardFormatItem;
            if (customCardItem is null)
            {
                return false;
            }
            else
            {
                return customCardItem.CurrentState != AccessControlPropertyPagePresenter.CustomCardFormatItem.ItemState.Deleted;
            }
        }
        #endregion
    }
}
