namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    #region Using Directives

    using Lantedor.AccessControl.Interfaces.Contents;
    using Lantedor.AccessControl.Module.Dialogs;
    using Lantedor.AccessControl.Windows.Controls.Doors;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Epsilon.Common.Interfaces.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Workspace.Commands;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    #endregion Using Directives

    /// <summary>
    /// The content for access control events.
    /// </summary>
    [SerializationServiceSurrogateAttribute(typeof(AccessControlEventContentSerializationData))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class is the least coupling option.")]
    public class AccessControlEventContent : EventContent, IAccessControlEventContent
    {
        #region Properties

        /// <summary>
        /// Gets the source (access point or group of access point) of the event, if any.
        /// </summary>
        /// <value>The access point.</value>
        public Guid AccessPoint { get; private set; }

        /// <summary>
        /// Gets the access point group of the event, if any.
        /// </summary>
        /// <value>The access point group.</value>
        public Guid AccessPointGroup { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance can troubleshoot.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can troubleshoot; otherwise, <c>false</c>.
        /// </value>
        public bool CanTroubleshoot
        {
            get
            {
                // Troubleshooting needs only a cardholder, not an access point. This check gates
                // both the drill-down and Troubleshoot.
                return this.Cardholder != Guid.Empty;
            }
        }

        /// <summary>
        /// Gets the cardholder of the event, if any.
        /// </summary>
        /// <value>The cardholder.</value>
        public Guid Cardholder { get; private set; }

        /// <summary>
        /// Gets the name of the entity.
        /// </summary>
        /// <value>The name of the entity.</value>
        public override string EntityName
        {
            get
            {
                // The name is empty only when there is no workspace, proxy or cardholder.
                // Otherwise the fallbacks below guarantee a non-empty name.
                string name = string.Empty;

                // If we are close, this may cause issues (because the action could be invoked just after the close)
                // but because is called just in the context menu creation, it would just result in a NRE if the workspace or
                // the proxy properties isn't valid (a user unable to create bookmark can't opens an item context menu)
                if (this.Workspace != null && this.Workspace.Proxy != null && this.Cardholder != System.Guid.Empty)
                {
                    var cardHolderEntity = this.Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(this.Cardholder);
                    if (cardHolderEntity != null)
                    {
                        // Trim lets a result made only of whitespace count as empty, so the entity
                        // name is used when first and last names give nothing.
                        name = string.Format(TLanguage.GetString(3602), cardHolderEntity.FirstName, cardHolderEntity.LastName).Trim();
                        if (string.IsNullOrEmpty(name))
                        {
                            name = cardHolderEntity.Name;
                        }
                    }
                    // This is also reached when the cardholder entity cannot be loaded, so a known
                    // cardholder id always yields some display text.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = TLanguage.GetString(1745);
                    }
                }

                return name;
            }
        }

        #endregion Properties

        #region Internal usage

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControlEventContent"/> class.
        /// </summary>
        protected AccessControlEventContent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControlEventContent"/> class with the specified event type, source, source name, event time, cardholder.
        /// </summary>
        /// <param name="eventType">The event type.</param>
        /// <param name="source">The source.</param>
        /// <param name="sourceName">The source name.</param>
        /// <param name="eventTime">The event time.</param>
        /// <param name="cardholder">The cardholder.</param>
        internal AccessControlEventContent(EventType eventType, Guid source, string sourceName, DateTime eventTime, Guid cardholder)
            : base(eventType, source, sourceName, eventTime)
        {
            // State the base properties.
            this.Source = source;
            this.Cardholder = cardholder;

            // Compute the common fields.
            this.EnsureFieldValue("SourceEntityGuid", source);
            // These keys must match the ones read by the fields-based constructor, or content
            // built from these fields would not find the source or cardholder.
            this.EnsureFieldValue("CardholderGuid", cardholder);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControlEventContent"/> class.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="sourceContent">Content of the source.</param>
        internal AccessControlEventContent(FieldsCollection fields, IEntityContentGroup sourceContent)
            : base(fields, sourceContent)
        {
            this.Cardholder = fields.GetValueOrDefault<Guid>("CardholderGuid");
            var sourceEntityGuid = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
            this.AccessPoint = fields.GetValueOrDefault<Guid>("AccessPointGuid");
            this.AccessPointGroup = fields.GetValueOrDefault<Guid>("AccessPointGroupGuid");

            // Source precedence is access point group, then access point, then the raw source
            // entity. For an event carrying both an access point and its group, Source is the
            // group.
            if (this.AccessPointGroup != Guid.Empty)
            {
                this.Source = this.AccessPointGroup;
            }
            else if (this.AccessPoint != Guid.Empty)
            {
                this.Source = this.AccessPoint;
            }
            else
            {
                this.Source = sourceEntityGuid;
            }
        }

        #endregion Internal usage

        #region IContent overrides

        /// <summary>
        /// Deserializes the surrogate.
        /// </summary>
        /// <param name="workspace">The workspace that the surrogate will be deserialized for.</param>
        /// <param name="obj">The object to be deserialized.</param>
        /// <returns>
        /// Returns the deserialized object
        /// </returns>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // Data of any other type is ignored. The same instance is always returned, whether or
            // not it was updated.
            var data = obj as AccessControlEventContentSerializationData;
            if (data != null)
            {
                this.ApplySerializationData(data);
            }

            return this;
        }

        /// <summary>
        /// Evaluates the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="Lantedor.Workspace.Commands.EvaluateCommandEventArgs" /> instance containing the event data.</param>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Forgive antipassback case
            if (command.Id == WorkspaceCommands.ForgiveAntipassback)
            {
                // Forgiving requires all of the following: a cardholder, an access point group, a
                // loaded cardholder entity not mastered by an Omnicast system, and the operator's
                // privilege on that cardholder.
                bool canForgive = false;
                if (this.Cardholder != Guid.Empty && this.AccessPointGroup != Guid.Empty)
                {
                    var cardholderProxy = this.Proxy.EntityManager.GetEntity<IBOEntity>(this.Cardholder);
                    if (cardholderProxy != null && cardholderProxy.Owners.MasterRoleType != ExternalSystemType.Omnicast)
                    {
                        canForgive = this.Workspace.Privileges.HasPrivilege(this.Cardholder, Privilege.ForgiveAntipassbackViolation);
                    }
                }
                args.CanExecute = canForgive;
                // The command is marked handled even when forgiving is not allowed, so neither the
                // base class nor door content can enable it.
                args.Handled = true;
            }

            // Let base class handle the event.
            if (!args.Handled)
            {
                // Order matters here. This class evaluates first, then the base class, then door
                // commands for the event's access point group, and the first to mark it handled
                // wins.
                base.EvaluateCommand(command, args);
            }

            // Let door content evaluate the event.
            if (!args.Handled && this.AccessPointGroup != Guid.Empty)
            {
                DoorContent.EvaluateCommand(this.Workspace, this.AccessPointGroup, command, args);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="Lantedor.Workspace.Commands.ExecuteCommandEventArgs" /> instance containing the event data.</param>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Forgive antipassback case.
            if (command.Id == Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands.ForgiveAntipassback && this.Cardholder != Guid.Empty && this.AccessPointGroup != Guid.Empty)
            {
                // Begin, throw and end share one transaction id, and the forgive action is sent
                // inside that transaction.
                int transactionId = this.Proxy.EventManager.BeginEventTransaction();
                this.Proxy.EventManager.ThrowForgiveAntipassbackAction(transactionId, this.Cardholder);
                this.Proxy.EventManager.EndEventTransaction(transactionId);

                // When the system requires incident reports for door overrides, the operator is
                // prompted for one about the forgiven group after the action is sent.
                if (this.Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                {
                    DoorHelper.ForceUserToWriteIndicentReport(this.Workspace, EventType.AccessPointGroupAntipassBackForgiven, new List<Guid>() { this.AccessPointGroup });
                }
                args.Handled = true;
            }

            // Let base class handle the event.
            if (!args.Handled)
            {
                base.ExecuteCommand(command, args);
            }

            // Let door content handle the command.
            if (!args.Handled && this.AccessPointGroup != Guid.Empty)
            {
                DoorContent.ExecuteCommand(this.Workspace, this.AccessPointGroup, this, command, args);
            }
        }

        /// <summary>
        /// Extracts the drill downs available for this instance of <see cref="IContent" />.
        /// </summary>
        /// <returns>
        /// Returns the a list of shared command and drill downs set for this instance.
        /// </returns>
        public override List<DrillDownDescriptor> ExtractDrillDowns()
        {
            // The list is never null. It is empty when there is no cardholder to troubleshoot.
            List<DrillDownDescriptor> drillDowns = new List<DrillDownDescriptor>();

            if (this.CanTroubleshoot)
            {
                drillDowns.Add(new TroubleshootMenuItem(this));
            }

            return drillDowns;
        }
        #endregion IContent overrides

        /// <summary>
        /// The surrogate for access control event contents.
        /// </summary>
        [System.Runtime.Serialization.DataContract(Name = "AccessControlEventContent", Namespace = "Lantedor.Epsilon.SecurityDesk.Contents")]
        [SerializationServiceSurrogateAttribute(typeof(AccessControlEventContent))]
        protected class AccessControlEventContentSerializationData : EventContentSerializationData
        {
            /// <summary>
            /// Gets or sets the related cardholder.
            /// </summary>
            [DataMember(Name = "Cardholder")]
            public Guid Cardholder { get; set; }
        }

        #region IEventContent Members

        /// <summary>
        /// Populates a monitorable list of entities if this event contains entities which needs to be monitored to support this instance of the interface.
        /// </summary>
        /// <returns>
        /// Returns the list of monitorable entities or null if no entity needs to be monitored
        /// </returns>
        public override IList<Guid> GetMonitorableEntities()
        {
            // The base result may be null, but this method never returns null, and the cardholder
            // is added at most once.
            IList<Guid> list = base.GetMonitorableEntities() ?? new List<Guid>();
            if (!list.Contains(this.Cardholder))
            {
                list.Add(this.Cardholder);
            }

            return list;
        }
        #endregion IEventContent Members

        #region Serialization Members

        /// <summary>
        /// Serializes this content to be used as a drag-drop surrogate.
        /// </summary>
        /// <returns>
        /// A drag-drop serializable surrogate representing this content.
        /// </returns>
        public override object SerializeDragDropSurrogate()
        {
            // This must be the cardholder-aware type, or FillDragDropSerializationData skips the
            // cardholder.
            AccessControlEventContentGroupSerializationDragDropData data = new AccessControlEventContentGroupSerializationDragDropData();
            this.FillDragDropSerializationData(data);
            return data;
        }

        /// <summary>
        /// Serializes this instance to be used as a surrogate.
        /// </summary>
        /// <returns>
        /// A data contract serializable object representing this content.
        /// </returns>
        public override object SerializeSurrogate()
        {
            // This must be the type carrying Cardholder. FillSerializationData silently skips the
            // cardholder for any other type.
            AccessControlEventContentSerializationData data = new AccessControlEventContentSerializationData();
            this.FillSerializationData(data);
            return data;
        }
        #endregion Serialization Members

        #region IEventContent Members

        /// <summary>
        /// Returns the result of whether the display need to be updated.
        /// </summary>
        /// <param name="eventUpdateData">The event update data.</param>
        /// <returns>
        /// Returns true if the UI should be updated.
        /// </returns>
        public override bool ShouldUpdateOnInvalidate(Lantedor.Synergis.Routables.Events.EventUpdateData eventUpdateData)
        {
            // A null update never refreshes the display. Otherwise only updates concerning the
            // event's cardholder do.
            if (eventUpdateData == null)
                return false;

            return eventUpdateData.EntityGuid == this.Cardholder;
        }

        #endregion IEventContent Members

        /// <summary>
        /// Opens the troubleshooter for the cardholder of the event.
        /// </summary>
        public void Troubleshoot()
        {
            if (this.CanTroubleshoot)
            {
                // The window is disposed only after the modal dialog closes.
                using (TroubleshooterWindow window = new TroubleshooterWindow(this.Workspace))
                {
                    // The window is owned by the active monitor's window so it stays above it.
                    // Diagnostics start before ShowDialog, which blocks until the operator closes
                    // the window.
                    window.Owner = this.Workspace.ActiveMonitor.Window;

                    // Call the loading process.
                    window.RunDiagnostics(this.Cardholder,
                        this.Time,
                        this.AccessPoint);

                    // Show the window.
                    window.ShowDialog();
                }
            }
        }

        #region Private helper methods

        #region XmlSerialization Methods

        /// <summary>
        /// The drag drop serializable contents
        /// </summary>
        [SerializationDragDropServiceSurrogateAttribute(typeof(AccessControlEventContent))]
        [System.Xml.Serialization.XmlType("AccessControlEventContent")]
        public class AccessControlEventContentGroupSerializationDragDropData : EventContentGroupSerializationDragDropData
        {
            /// <summary>
            /// Gets or sets the cardholder.
            /// </summary>
            [XmlAttribute("Cardholder")]
            public Guid Cardholder { get; set; }
        }

        /// <summary>
        /// Applies the serialization dragdrop data to the object
        /// </summary>
        /// <param name="workspace">The workspace that the surrogate will be deserialized for.</param>
        /// <param name="data">The data to be applied on the object</param>
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            // Base state is applied first, then the cardholder. AccessPoint and AccessPointGroup
            // are not part of this data; Initialize derives them from Source.
            base.ApplyDragDropSerializationData(workspace, data);
            AccessControlEventContentGroupSerializationDragDropData cardSnapshotEventContentGroupData = data as AccessControlEventContentGroupSerializationDragDropData;
            if (cardSnapshotEventContentGroupData != null)
            {
                this.Cardholder = cardSnapshotEventContentGroupData.Cardholder;
            }
        }

        /// <summary>
        /// Applies the serialization data over the object.
        /// </summary>
        /// <param name="data">The data containing the object data.</param>
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            // As on the drag-drop path, data of any other type restores only base state.
            base.ApplySerializationData(data);
            AccessControlEventContentSerializationData cardSnapshotEventContentData = data as AccessControlEventContentSerializationData;
            if (cardSnapshotEventContentData != null)
            {
                this.Cardholder = cardSnapshotEventContentData.Cardholder;
            }
        }

        /// <summary>
        /// Populates the object data on drag-drop serialization.
        /// </summary>
        /// <param name="data">The data to be filled with the object data.</param>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);
            AccessControlEventContentGroupSerializationDragDropData cardSnapshotData = data as AccessControlEventContentGroupSerializationDragDropData;
            if (cardSnapshotData != null)
            {
                cardSnapshotData.Cardholder = this.Cardholder;
            }
        }

        /// <summary>
        /// Populates the object data on serialization.
        /// </summary>
        /// <param name="data">The data to be filled with the object data.</param>
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);
            AccessControlEventContentSerializationData cardSnapshotData = data as AccessControlEventContentSerializationData;
            if (cardSnapshotData != null)
            {
                cardSnapshotData.Cardholder = this.Cardholder;
            }
        }
        #endregion XmlSerialization Methods
        #region IContent overrides

        /// <summary>
        /// Clone specific values onto a fresh new object.
        /// </summary>
        /// <param name="clone">The cloned object onto witch we copy specific initialization values.</param>
        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);

            // originalContent is the clone passed in. These four values are copied onto it because
            // their setters are private. A clone of another type receives only base values.
            AccessControlEventContent originalContent = clone as AccessControlEventContent;
            if (originalContent != null)
            {
                originalContent.Source = this.Source;
                originalContent.AccessPoint = this.AccessPoint;
                originalContent.AccessPointGroup = this.AccessPointGroup;
                originalContent.Cardholder = this.Cardholder;
            }
        }
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            // Initialize fills AccessPoint and AccessPointGroup only when the fields left them
            // empty, by checking which entity type Source resolves to.
            base.Initialize();

            // We couldn't rely on the field guid
            if (this.AccessPoint == Guid.Empty && this.Proxy.EntityManager.GetEntity<IBOAccessPoint>(this.Source) != null)
            {
                this.AccessPoint = this.Source;
            }

            // When an access point is known, its parent group replaces any group taken from
            // Source. For example, if Source is access point P whose parent group is G, then
            // AccessPoint = P and AccessPointGroup = G.
            if (this.AccessPointGroup == Guid.Empty)
            {
                if (this.Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(this.Source) != null)
                {
                    this.AccessPointGroup = this.Source;
                }

                // Last chance, figure out the parent of the access point if applicable
                var accessPoint = this.Proxy.EntityManager.GetEntity<IBOAccessPoint>(this.AccessPoint);
                if (accessPoint != null)
                {
                    this.AccessPointGroup = accessPoint.GetParentAPG();
                }
            }
        }
        #endregion IContent overrides

        #region Troubleshooter menu item

        /// <summary>
        /// Represents the menu item used when troubleshooting an event.
        /// </summary>
        private sealed class TroubleshootMenuItem : DrillDownDescriptor
        {
            /// <summary>
            /// The content is held as the interface, and Create only calls Troubleshoot on it.
            /// </summary>
            private readonly IAccessControlEventContent m_accessControlEventContent;

            public TroubleshootMenuItem(IAccessControlEventContent accessControlEventContent)
            {
                m_accessControlEventContent = accessControlEventContent;
                this.Icon = ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Key);
                this.Title = TLanguage.GetString(4177);
            }

            /// <summary>
            /// No page is produced. The troubleshooter opens as its own modal window and null is
            /// returned.
            /// </summary>
            public override IPage Create()
            {
                if (m_accessControlEventContent != null)
                {
                    m_accessControlEventContent.Troubleshoot();
                }
                return null;
            }
        }
        #endregion Troubleshooter menu item
        #endregion Private helper methods
    }
}
