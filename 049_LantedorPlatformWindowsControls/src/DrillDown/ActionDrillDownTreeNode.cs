/*
 * Builds a tree node for one action tied to an entity. Its label joins the localized action name,
 * the resolved recipient names in parentheses, a lowercased localized resource string and the
 * localized source event name. The static constructor registers a style for this node type based
 * on the application's default TreeViewItem style, so these nodes keep the tree item look.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;

#endregion

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// Drill down node for action.
    /// </summary>
    public class ActionDrillDownTreeNode : DrillDownTreeNode
    {
        #region Properties

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>The action.</value>
        public Lantedor.Synergis.Routables.Actions.Action Action
        {
            get;
            private set;
        }

        /// <inheritdoc />
        public override bool CanNavigateTo
        {
            get
            {
                // Unconditionally true, so every action node can be navigated to whatever action
                // or entity it holds.
                return true;
            }
        }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <value>The entity.</value>
        public IBOEntity Entity
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets ID of the item.
        /// </summary>
        public int Id
        {
            get;
            private set;
        }

        #endregion

        #region Static constructor

        /// <summary>
        /// Initializes static members of the <see cref="ActionDrillDownTreeNode"/> class.
        /// </summary>
        static ActionDrillDownTreeNode()
        {
            // Runs once before the type is first used. If the application defines no TreeViewItem
            // style resource, nothing is registered.
            var defaultStyle = Application.Current.Resources[typeof(TreeViewItem)] as Style;

            if (defaultStyle != null)
            {
                Style containerStyle = new Style(typeof(ActionDrillDownTreeNode), defaultStyle);
                Application.Current.Resources.Add(typeof(ActionDrillDownTreeNode), containerStyle);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionDrillDownTreeNode"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="actionInfo">The action information.</param>
        /// <param name="proxy">The proxy.</param>
        public ActionDrillDownTreeNode(IBOEntity entity, IActionEventInfo actionInfo, IDatastoreProxy proxy)
            : base(true)
        {
            // Action and Id come from the event info, while Entity is the owner supplied
            // separately by the caller.
            Action = actionInfo.Action;
            Entity = entity;
            Id = actionInfo.ID;

            string eventName = TLanguage.GetString(Action.SourceEvent.EventName);
            string actionString = TLanguage.GetString(Action.ActionName);
            var recipientsNamesBuilder = new System.Text.StringBuilder();
            // Each recipient GUID is resolved through the proxy's entity manager. GUIDs that
            // resolve to null are skipped, and a ", " separator is prepended only once a name is
            // already present, so names "A" and "B" give "A, B".
            foreach (Guid recipient in Action.AllRecipients)
            {
                var entityName = proxy.EntityManager.GetEntity<IBOEntity>(recipient);
                if (entityName != null)
                {
                    recipientsNamesBuilder.Append(recipientsNamesBuilder.Length == 0 ? entityName.Name : string.Format(", {0}", entityName.Name));
                }
            }

            Icon = ImageProvider.GetImageSource(Action.Icon);
            // For action "X", recipients "A, B", resource string "Y" and event "E", the label is
            // "X (A, B) y E". With no resolved recipients it becomes "X () y E".
            Text = string.Format("{0} ({1}) {2} {3}", actionString, recipientsNamesBuilder, TLanguage.GetString(3922).ToLower(), eventName);
        }

        #endregion
    }
}
