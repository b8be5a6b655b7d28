using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    /// <summary>
    /// The base element for all elements to be placed in the map designer toolbar.
    /// You can subscribe to some map designer events to be notified when the map is loaded, etc.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class MapToolbarItem : ContentControl, IDisposable
    {
        #region Protected Properties

        public MapDesigner Designer
        {
            get;
            private set;
        }

        public IWorkspace Workspace
        {
            get;
            private set;
        }

        protected override bool IsEnabledCore
        {
            get
            {
                if (Workspace != null && Workspace.Proxy != null && base.IsEnabledCore && Designer != null)
                {
                    return Designer.IsMapLoaded;
                }
                else
                {
                    return base.IsEnabledCore;
                }
            }
        }
        #endregion

        #region Public Methods
        public virtual void Dispose()
        {
            UnsubscribeMapDesigner();
        }
        #endregion

        #region Private Methods
        private void OnMapDesignerIsMapLoadedChanged(object sender, EventArgs e)
        {
            // Makes WPF read IsEnabledCore again; IsEnabled is not recomputed on its own when this
            // state changes.
            CoerceValue(IsEnabledProperty);
        }
        #endregion

        /// <summary>
        /// Hook where you can retreive references to know objects.
        /// </summary>
        /// <param name="workspace">The current workspace</param>
        /// <param name="designer">The map designer</param>
        public void Initialize(IWorkspace workspace, MapDesigner designer)
        {
            // Both references are set before coercion and before the derived Initialize, so both
            // see them in place.
            Workspace = workspace;
            Designer = designer;
            SubscribeMapDesigner();

            CoerceValue(IsEnabledProperty);
            Initialize();
        }

        /// <summary>
        /// Override hook. It runs last, after Workspace and Designer are set, the event is
        /// subscribed and IsEnabled is coerced.
        /// </summary>
        public virtual void Initialize()
        {
        }

        #region Private Methods

        private void SubscribeMapDesigner()
        {
            // A null designer is allowed. Nothing is subscribed then, and Dispose has nothing to
            // remove.
            if (Designer != null)
            {
                Designer.IsMapLoadedChanged += OnMapDesignerIsMapLoadedChanged;
            }
        }

        private void UnsubscribeMapDesigner()
        {
            if (Designer != null)
            {
                Designer.IsMapLoadedChanged -= OnMapDesignerIsMapLoadedChanged;
            }
        }
        #endregion
    }
}
