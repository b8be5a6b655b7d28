using System;
using System.Windows;
using System.Windows.Controls;

using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.DrillsDown;

using Lantedor.Epsilon.ModuleVideo.Resources.Resources;




namespace Lantedor.Epsilon.ModuleVideo.DrillsDown
{
    /// <summary>
    /// This class defines a specialized tree node for the camera owner drill-down.
    /// </summary>
    internal class CameraOwnerDrillDownTreeNode : EntityDrillDownTreeNode
    {
        /// <summary>
        /// A static constructor to define styles and templates.
        /// </summary>
        static CameraOwnerDrillDownTreeNode()
        {
            // The static constructor runs once per AppDomain, so the style is added at most once;
            // with no application-wide TreeViewItem style nothing is registered and the node keeps
            // its default look.
            var defaultItemContainerStyle = Application.Current.Resources[typeof(TreeViewItem)] as Style;

            if (defaultItemContainerStyle != null)
            {
                var itemContainerStyle = new Style(typeof(CameraOwnerDrillDownTreeNode), defaultItemContainerStyle);

                // Keyed by this node's type so every instance picks up the TreeViewItem style
                // implicitly; Add throws if that key already exists in the application resources.
                Application.Current.Resources.Add(typeof(CameraOwnerDrillDownTreeNode), itemContainerStyle);
            }
        }

        /// <summary>
        /// Constructor of this class.
        /// </summary>
        /// <param name="sText">Text of this node.</param>
        /// <param name="eType">Item type.</param>
        /// <param name="guidEntity">Item GUID.</param>
        /// <param name="proxy">Datastore proxy.</param>
        /// <param name="isMasterOwner">If true, make the node in bold.</param>
        public CameraOwnerDrillDownTreeNode(string sText, EntityType eType, Guid guidEntity, IDatastoreProxy proxy, bool isMasterOwner) 
            : base(sText, eType, guidEntity, proxy)
        {
            // Bold marks the master owner; every other owner node is explicitly set back to normal
            // weight.
            FontWeight = isMasterOwner ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
