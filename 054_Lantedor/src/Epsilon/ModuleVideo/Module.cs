/*
 * Video module that does one-time setup on its first Load and registers two assemblies for type
 * discovery on Initialize. In Server Admin, Load gives the platform service a preset-selection
 * callback, SelectPreset, which shows a preset dialog for a camera. It also shrinks the limits of
 * the default media component process pool. Load may run more than once; base.Load runs on every
 * call, while m_isAlreadyLoaded keeps the remaining work from repeating.
 */
using Lantedor.Epsilon.Common.Interfaces.Modules;
using Lantedor.Epsilon.DataModelExtensions.Core;
using Lantedor.Epsilon.DataModelExtensions.Sequences;
using Lantedor.Epsilon.DataModelExtensions.Storages;
using Lantedor.Epsilon.ModuleVideo.Interfaces.Components;
using Lantedor.Epsilon.ModuleVideo.Tile.CustomFields;
using Lantedor.Platform.Configuration;
using Lantedor.Platform.DataModel.CustomFields;
using Lantedor.Sentinel.Common.Config.StateControl;
using Lantedor.SentinelControls.Extensions.QueryControl.Extensions.SupportExtensions;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.EntitySelectorProvider;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Media;
using Lantedor.Synergis.Reporting.Video;
using Lantedor.Synergis.Routables.Templates;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.InventoryProviders;
using Lantedor.Synergis.Windows.Data.Overlay;
using Lantedor.Synergis.Windows.Data.Routables.EntitySelectorProviders;
using System.Collections.Generic;
using Lantedor.Epsilon.ModuleVideo.Components;
using Lantedor.Epsilon.ModuleVideo.Components.KeyHandler;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Epsilon.ModuleVideo.Dialogs;
using Lantedor.Epsilon.ModuleVideo.Inventory.ActionButtons;
using Lantedor.Epsilon.ModuleVideo.QualityCalibration;
using Lantedor.Epsilon.ModuleVideo.Templates;
using Lantedor.Epsilon.ModuleVideo.ViewCells;
using Lantedor.Media;
using Lantedor.Platform.Interfaces.Services.UnitEnrollment;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Events.Add;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Loader.Reports;
using Lantedor.Sentinel.Common.Utils;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Resources.EmbeddedImages;
using Lantedor.Sentinel.Resources.StateControl;
using Lantedor.Sentinel.State.Common.Enumerations;
using Lantedor.Sentinel.State.Common.Interfaces;
using Lantedor.Synergis.BusinessObjects;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.BusinessObjects.Cases;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.ActionTemplates;
using Lantedor.Synergis.Common.Interfaces.Audit;
using Lantedor.Synergis.Common.Interfaces.Audit.Events;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Delegates;
using Lantedor.Synergis.Reporting.Utilities;
using Lantedor.Synergis.Technologies.Common.BusinessObjects;
using Lantedor.Synergis.Technologies.Common.Interfaces.Entities;
using Lantedor.Synergis.Technologies.Common.Interfaces.Plugins;
using Lantedor.Synergis.Technologies.Common.Interfaces.Reporting;
using Lantedor.Synergis.Technologies.Common.Interfaces.ReportParameter;
using Lantedor.Synergis.Technologies.Common.Interfaces.Services;
using Lantedor.Synergis.Technologies.Common.Interfaces.Services.Banner;
using Lantedor.Synergis.Technologies.Common.Utils;
using Lantedor.Synergis.Technologies.Workspace.Interfaces.Taskpad;
using Lantedor.Synergis.Technologies.Workspace.Management;
using Lantedor.Synergis.Templates;
using Lantedor.Synergis.Windows.Controls.Wizards.Pages;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.VideoSurveillance.Archiver.Common.Events.ServerMetricsData;
using Lantedor.VideoSurveillance.Archiver.Common.Interfaces;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Events.AddEntities;
using Lantedor.VideoSurveillance.Common.Events.ArchiveTransfer;
using Lantedor.VideoSurveillance.Common.Events.CameraState;
using Lantedor.VideoSurveillance.Common.Events.Media;
using Lantedor.VideoSurveillance.Common.Helper;
using Lantedor.VideoSurveillance.Common.Interfaces;
using Lantedor.VideoSurveillance.Common.Interfaces.Cases;
using Lantedor.VideoSurveillance.Common.Templates;
using Lantedor.VideoSurveillance.Components.Time;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.DataModel.CustomFields;
using Lantedor.VideoSurveillance.Entities;
using Lantedor.VideoSurveillance.Interfaces.Components;
using Lantedor.VideoSurveillance.Loader;
using Lantedor.VideoSurveillance.PlatformEntities;
using Lantedor.VideoSurveillance.Reporting.Helper;
using Lantedor.VideoSurveillance.ServerStateControl;
using Lantedor.VideoSurveillance.Templates;
using Lantedor.VideoSurveillance.UnitDiscovery.Events;
using Lantedor.VideoSurveillance.VideoStorage;
using Lantedor.VideoSurveillance.Windows.Controls.Widgets.ArchiverGroupStorage;
using Lantedor.VideoSurveillance.Windows.Viewers.Audio;
using Lantedor.VideoSurveillance.Windows.Viewers.Video;
using Lantedor.Windows.Controls.Extensions;
using Lantedor.Workspace.Interfaces.TabSurface;
using Microsoft.Win32;
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Components.ConfigurationTool;
using Lantedor.Epsilon.ModuleVideo.Components.Services;
using CameraSecurityConfiguration = Lantedor.VideoSurveillance.Common.Events.AddEntities.CameraSecurityConfiguration;
using ExceptionFactory = Lantedor.Platform.Common.ExceptionFactory;
using IComponent = Lantedor.Workspace.Components.IComponent;

namespace Lantedor.Epsilon.ModuleVideo
{
    /// <summary>
    /// Extends ModuleBase by overriding its name, its load step and its initialize step.
    /// </summary>
    public class Module : ModuleBase
    {
        /// <summary>
        /// Set at the end of the first Load. It keeps the Server Admin setup and
        /// ReportInitializer.Load from running twice on this instance.
        /// </summary>
        private bool m_isAlreadyLoaded = false;

        #region IModule members
        /// <summary>
        /// The module returns this fixed display name.
        /// </summary>
        public override string Name
        {
            get { return "Video module"; }
        }
        #endregion

        /// <summary>
        /// base.Load runs first and on every call; everything inside the flag check runs at most
        /// once.
        /// </summary>
        public override void Load()
        {
            base.Load();
            if (!m_isAlreadyLoaded)
            {
                // The preset callback and the process pool limits are applied only in Server
                // Admin; other application types leave both untouched.
                if (ApplicationType == ApplicationType.ServerAdmin)
                {
                    // The pattern match fetches the service and checks that it implements
                    // IPlatformServiceSetup in one step. If the service is missing or of another
                    // type, no callback is installed and setup continues.
                    if (Workspace.Services.Get<IPlatformService>() is IPlatformServiceSetup platformService)
                    {
                        platformService.SetSelectPreset(SelectPreset);
                    }

                    // Get rid of the process used for interupt.
                    MediaComponentPoolConfiguration.Default.MinimumProcessCount = 0;
                    // With these limits, the default pool may start with no process, holds at most
                    // one, and keeps none idle in reserve.
                    MediaComponentPoolConfiguration.Default.MaximumProcessCount = 1;
                    MediaComponentPoolConfiguration.Default.MinimumAvailableProcessCount = 0;
                }

                // Runs in every application type, after any Server Admin setup.
                ReportInitializer.Load();
                // The flag is set only after the one-time steps finish. If one of them throws, the
                // flag stays false and a later Load runs them again.
                m_isAlreadyLoaded = true;
            }
        }

        /// <summary>
        /// Displays dialog to select preset
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="existingPreset"></param>
        /// <returns>if true, return preset. if null, preset should be removed</returns>
        public int? SelectPreset(IBOCamera camera, int existingPreset)
        {
            // The using block disposes the dialog whether or not the user confirms.
            using (var d = new EditPresetDialog())
            {
                d.Initialize(Workspace, camera);
                // The dialog opens with the camera's existing preset already selected.
                d.PresetId = existingPreset;
                // ShowDialog returns a nullable bool. The pattern matches only when it has a value
                // and that value is true, so a false or null result falls through to return null.
                if (d.ShowDialog() is bool result && result)
                {
                    return d.PresetId;
                }
            }

            // Reached whenever the dialog was not confirmed.
            return null;
        }

        /// <summary>
        /// base.Initialize runs before the assemblies are added.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Registers the unit discovery assembly by file name, paired with IUnitEnroller as the
            // type to look for in it.
            AddDiscoverableAssembly("Lantedor.VideoSurveillance.UnitDiscovery.dll",
                new List<Type>() {typeof(IUnitEnroller)});

            // Same registration for the point-of-sale reporting assembly, paired with IComponent,
            // which here is the alias for Lantedor.Workspace.Components.IComponent.
            AddDiscoverableAssembly("Lantedor.PointOfSale.Reporting.dll",
                new List<Type>() {typeof(IComponent)});
        }
    }
}
