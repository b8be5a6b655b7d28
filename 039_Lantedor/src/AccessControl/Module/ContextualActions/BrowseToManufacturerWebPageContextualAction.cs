/*
 * Offers an action that opens a selected access control unit's web page. Both CanExecute and
 * Execute resolve the unit, get its device extension descriptor from the extension type and
 * extension XML, and then pick an address in the same order. The descriptor's RequestBase is used
 * when the descriptor is an ISMCDescriptor with a non-blank value. Otherwise the unit's IP address
 * with an https prefix is used. CanExecute enables the action only when one of these addresses
 * exists, so the two methods must keep matching rules.
 */
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using static Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// Contextual action that opens the web page of an access control unit.
    /// </summary>
    [ContextualAction(200)]
    public sealed class BrowseToManufacturerWebPageContextualAction : CommonTaskContextualAction
    {
        #region Properties

        /// <inheritdoc/>
        public override Guid Id => new Guid("{B59411EC-9FE7-4538-BFA0-2F4447D7B9F6}");

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseToManufacturerWebPageContextualAction" /> class.
        /// </summary>
        public BrowseToManufacturerWebPageContextualAction() : base()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Web_16);
            Name = TLanguage.GetString(5312);
        }
        #endregion Constructor

        /// <inheritdoc/>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            if (!base.CanExecute(context))
            {
                return false;
            }

            // Only a single selection is considered; a guid that is not an access control unit
            // resolves to null and leaves the action disabled.
            if (context.SelectedEntities != null && context.SelectedEntities.Count == 1)
            {
                var guid = context.SelectedEntities[0];
                var boAccessControlUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(guid);
                if (boAccessControlUnit != null)
                {
                    var extensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(boAccessControlUnit.ExtensionType, boAccessControlUnit.SpecificExtensionXml);
                    if (extensionDescriptor != null)
                    {
                        // A non-blank RequestBase takes precedence over the IP address.
                        if (extensionDescriptor is ISMCDescriptor smcDescriptor && !string.IsNullOrWhiteSpace(smcDescriptor.RequestBase))
                        {
                            return true;
                        }

                        // The IP address fallback is only reached when a descriptor exists, so a
                        // unit with an IP address but no descriptor stays disabled.
                        if (!string.IsNullOrWhiteSpace(boAccessControlUnit.IPAddress))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <inheritdoc/>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            if (context.SelectedEntities != null && context.SelectedEntities.Count == 1)
            {
                var guid = context.SelectedEntities[0];
                var boAccessControlUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(guid);

                if (boAccessControlUnit != null)
                {
                    // The URL stays empty when no descriptor is found or neither address is set,
                    // and that empty value is still handed to the launcher.
                    string url = string.Empty;

                    var extensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(boAccessControlUnit.ExtensionType, boAccessControlUnit.SpecificExtensionXml);
                    if (extensionDescriptor != null)
                    {
                        if (extensionDescriptor is ISMCDescriptor smcDescriptor && !string.IsNullOrWhiteSpace(smcDescriptor.RequestBase))
                        {
                            url = smcDescriptor.RequestBase;
                        }
                        else if (!string.IsNullOrWhiteSpace(boAccessControlUnit.IPAddress))
                        {
                            // The scheme is always https, and the stored IP address value is
                            // appended as is, with no port or path added.
                            url = "https://" + boAccessControlUnit.IPAddress;
                        }
                    }

                    // The launcher's return value becomes the action's result.
                    return WebLauncher.Display(url);
                }
            }
            return false;
        }
    }
}
