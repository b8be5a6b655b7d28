using Lantedor.Concurrency;
using Lantedor.Platform.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Combo browser that, after each refresh, expands the configured access manager and then the
    /// preferred unit, so that unit's interface modules are listed.
    /// </summary>
    public class AccessControlUnitInterfaceModuleCombo : ComboEntityBrowser
    {
        #region Preferred unit

        /// <summary>
        /// Property PreferredUnit.
        /// </summary>
        public Guid PreferredUnit
        {
            get { return (Guid)GetValue(PreferredUnitProperty); }
            set { SetValue(PreferredUnitProperty, value); }
        }

        /// <summary>
        /// Handles changes done to the PreferredUnit property.
        /// </summary>
        public static readonly DependencyProperty PreferredUnitProperty =
            DependencyProperty.Register("PreferredUnit", typeof(Guid),
                typeof(AccessControlUnitInterfaceModuleCombo), new PropertyMetadata(Guid.Empty));

        #endregion

        #region Access manager guid

        /// <summary>
        /// Property AccessManagerId.
        /// </summary>
        public Guid AccessManagerId
        {
            get { return (Guid)GetValue(AccessManagerIdProperty); }
            set { SetValue(AccessManagerIdProperty, value); }
        }

        /// <summary>
        /// Handles changes done to the AccessManagerId property.
        /// </summary>
        public static readonly DependencyProperty AccessManagerIdProperty =
            DependencyProperty.Register("AccessManagerId", typeof(Guid),
                typeof(AccessControlUnitInterfaceModuleCombo), new PropertyMetadata(Guid.Empty));

        #endregion

        /// <summary>
        /// When the list of available items on the combo box is refreshed, we expand the preferred unit
        /// if it was configured.
        /// </summary>
        protected override void OnBrowserRefreshed(IAsyncResult ar)
        {
            // The base refresh runs first so that GetItem searches the refreshed list.
            base.OnBrowserRefreshed(ar);

            // Define a handler that will be called when the access manager is expanded.
            Action accessManagerExpandedCallback = () =>
            {
                // This runs only after the access manager has expanded. When PreferredUnit is
                // empty, nothing below the access manager is expanded.
                if (PreferredUnit != Guid.Empty)
                {
                    IList<BrowserItem> unitEntities = GetItem(PreferredUnit);
                    if (unitEntities != null && unitEntities.Count >= 1)
                    {
                        foreach (BrowserItem item in unitEntities)
                        {
                            // Every item matching the unit is expanded. The completion result is
                            // ignored, so a failed expansion is not reported.
                            Callflow.BeginExecuteNow(item.ExpandAsync(), asyncResult => { });
                        }
                    }
                }
            };

            // Check if the access manager is configured.
            if (AccessManagerId != Guid.Empty)
            {
                // Try to find it.
                IList<BrowserItem> accessManagerEntities = GetItem(AccessManagerId);
                // Expansion happens only when exactly one item matches. No match or several
                // matches leave the list collapsed.
                if (accessManagerEntities != null && accessManagerEntities.Count == 1)
                {
                    // Get the first entry as there can be only 1 Access Manager with the given GUID.
                    BrowserItem item = accessManagerEntities[0];

                    // Asynchronously expand it to be able to search the units.
                    Callflow.BeginExecuteNow(item.ExpandAsync(), asyncResult =>
                        //Ensure that this gets called on the UI thread.
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            //If the item got collapsed during the time we awaited, do not run the action.
                            if (item.IsExpanded)
                            {
                                accessManagerExpandedCallback();
                            }
                        }))
                    );
                }
            }
        }
    }
}
