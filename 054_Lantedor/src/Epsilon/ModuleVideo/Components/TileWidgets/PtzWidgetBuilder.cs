using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    /// <summary>
    /// Tile widget plugin.
    /// </summary>
    public sealed class PtzWidgetBuilder : TileWidgetBuilder
    {
        #region Public properties

        /// <summary>
        /// Viewer view header name displayed by plugin.
        /// </summary>
        public override string Header
        {
            get
            {
                return TLanguage.GetString(2608);
            }
        }

        /// <summary>
        /// The name of the plugin.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Ptz widget";
            }
        }

        /// <summary>
        /// The priority for this plugin.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 14;
            }
        }

        /// <summary>
        /// The unique id of the plugin.
        /// </summary>
        public override Guid UniqueId
        {
            get
            {
                return new Guid("{6A22F6D8-ED2C-4EE7-935B-7109EC4579A2}");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the view to be displayed on the tile dialog.
        /// </summary>
        public override IDashboardViewerView CreateView()
        {
            // Each call builds a fresh widget bound to the builder's workspace.
            PtzWidget w = new PtzWidget();
            w.Initialize(Workspace);
            return w;
        }

        /// <summary>
        /// Called when the app decides if the plugin is to be displayed given the specified context.
        /// </summary>
        public override bool IsSupported(ITilePluginContext context)
        {
            // Starts false so a tile without video content, or whose camera entity cannot be
            // found, never shows the widget.
            bool isSupported = false;
            var content = context.Content as IVideoContent;
            if (content != null)
            {
                // The camera is resolved from the content's camera reference on every call; a null
                // result leaves the widget hidden.
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(content.Camera);
                if (camera != null)
                {
                    // Only a movable camera qualifies; sequence cameras are excluded even when
                    // flagged as PTZ.
                    isSupported = camera.IsPtz && !camera.IsSequence;
                    // Any single PTZ-related privilege is enough to show the widget; the widget
                    // itself is shown when the user holds at least one of them.
                    isSupported &= Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BasicPtzOperations) ||
                        Proxy.SecurityManager.IsPrivilegeGranted(Privilege.LockPtz) ||
                        Proxy.SecurityManager.IsPrivilegeGranted(Privilege.TogglePtzMenu) ||
                        Proxy.SecurityManager.IsPrivilegeGranted(Privilege.UsePtzPatterns) ||
                        Proxy.SecurityManager.IsPrivilegeGranted(Privilege.UseSpecificCommands) ||
                        Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BasicPtzOperations) ||
                        Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ChangeFocusAndIris) ||
                        Proxy.SecurityManager.IsPrivilegeGranted(Privilege.UsePtzPresets);

                    // Hide control for SCC
                    isSupported &= !FeatureAvailabilityManager.IsSecurityCenterCompact;
                }
            }
            // True only when all three conditions hold: PTZ non-sequence camera, at least one
            // granted privilege, and the compact feature mode off.
            return isSupported;
        }

        #endregion
    }
}
