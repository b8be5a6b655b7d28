namespace Lantedor.VideoSurveillance.Module.ContextualActions
{
    using System;
    using System.Diagnostics;

    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Contextual action to show the manufacturer website of a video unit.
    /// </summary>
    [ContextualAction(200, "{534BD753-DDEB-40DA-9B99-2CEAFAE55907}")]
    public sealed class BrowseToManufacturerWebPageContextualAction : CommonTaskContextualAction
    {
        #region Overridden methods and properties

        /// <summary>
        /// Gets contextual action identity.
        /// </summary>
        public override Guid Id => new Guid("{A5D4045E-C9B4-4EA8-8FE4-C6CAB0EE9E19}");

        /// <summary>
        /// Initializes a new instance of the BrowseToManufacturerWebPageContextualAction class.
        /// </summary>
        public BrowseToManufacturerWebPageContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Web);
            Name = TLanguage.GetString(5312);
        }

        /// <summary>
        /// Determines whether this contextual action can be executed according to the specified context.
        /// </summary>
        /// <param name="context">Context used to determine if the command can execute.</param>
        /// <returns>True if the command can be executed given the context, false otherwise.</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            if (!base.CanExecute(context))
            {
                return false;
            }

            // The action is offered only for a single selected video unit that has a non-empty web
            // page address.
            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count == 1))
            {
                var videoUnitGuid = context.SelectedEntities[0];
                var videoUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(videoUnitGuid);
                return (null != videoUnit) && !string.IsNullOrEmpty(videoUnit.WebPage);
            }

            return false;
        }

        /// <summary>
        /// Executes this contextual action on the specified context.
        /// </summary>
        /// <param name="context">Context used by this contextual action.</param>
        /// <returns>True if the execution succeed, otherwise false.</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count == 1))
            {
                var videoUnitGuid = context.SelectedEntities[0];
                var videoUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(videoUnitGuid);
                if (videoUnit != null)
                {
                    try
                    {
                        // The address is handed to the shell so that it opens in the default
                        // handler.
                        Process.Start(videoUnit.WebPage);
                    }
                    catch
                    {
                        // If the shell launch throws for any reason, the page is shown in the
                        // built-in browser dialog instead, with no owner window.
                        using (var dlg = new WebBrowserDlg())
                        {
                            dlg.ShowDialog((System.Windows.Forms.IWin32Window)null, videoUnit.WebPage);
                        }
                    }

                    // True is returned whenever the unit resolves, even when the page itself
                    // failed to load.
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
