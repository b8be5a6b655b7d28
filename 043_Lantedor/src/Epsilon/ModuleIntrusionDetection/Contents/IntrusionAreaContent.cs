/*
 * Wraps one intrusion area as tile content: it holds the area's guid, reports whether the area
 * supports a configurable arming delay, and evaluates and runs the area commands (arm, disarm,
 * master and perimeter arm, trigger, silence and acknowledge alarm). Build resolves the area from
 * a fields collection, creates the content and merges in sub-contents built for each of the area's
 * cameras. Initialize reads the area's capability flags through the proxy. EvaluateCommand asks
 * IntrusionValidation whether a command may run, and ExecuteCommand looks the area up again and
 * calls the matching entity method. Two nested surrogate types carry the guid through
 * data-contract and drag-drop XML serialization, and symmetric Fill/Apply override pairs fill and
 * read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Windows.Controls.IntrusionArea;
using Lantedor.Serialization;
using Lantedor.Sdk.Entities;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Contents
{
    /// <summary>
    /// Represents an intrusion area content.
    /// </summary>
    [SerializationServiceSurrogate(typeof (IntrusionAreaContentSerializationData))]
    public class IntrusionAreaContent : EntityContentGroup
    {
        // The workspace the content was initialized on is the client's full workspace (proxy, privileges) that the checks read.
        private new IWorkspace Workspace => base.Workspace as IWorkspace;

        private static readonly TimeSpan DefaultDelay = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Read-only dependency property: only this class can set it, through the key, and it reads
        /// false until Initialize or CloneCore assigns it.
        /// </summary>
        private static readonly DependencyPropertyKey SupportsConfigurableArmingDelayPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(SupportsConfigurableArmingDelay), typeof (bool),
                typeof (IntrusionAreaContent), new PropertyMetadata(false));

        #region Construction and initialization

        /// <summary>
        /// Creates an instance of <see cref="IntrusionAreaContent" />.
        /// </summary>
        protected IntrusionAreaContent()
        { }

        /// <summary>
        /// Assigning IntrusionArea here also writes the guid into the "IntrusionAreaGuid" field,
        /// through the property setter.
        /// </summary>
        internal IntrusionAreaContent(Guid intrusionAreadId)
        {
            IntrusionArea = intrusionAreadId;
        }

        internal IntrusionAreaContent(FieldsCollection data)
            : base(data)
        {
            // Reads the same key that the IntrusionArea setter writes, so the fields of one
            // content can rebuild it; a missing key gives Guid.Empty.
            IntrusionArea = data.GetValueOrDefault<Guid>("IntrusionAreaGuid");
        }

        /// <summary>
        /// Builds an <see cref="IntrusionAreaContent" /> based on passed in fields.
        /// </summary>
        public static IntrusionAreaContent Build(IWorkspace workspace, FieldsCollection data)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            IntrusionAreaContent retVal = null;

            // The area guid comes from "IntrusionAreaGuid" first and falls back to
            // "SourceEntityGuid" when that is empty. For example, fields that hold only a
            // SourceEntityGuid naming an area still resolve to that area.
            Guid intrusionAreaID = data.GetValueOrDefault<Guid>("IntrusionAreaGuid");
            if (intrusionAreaID == Guid.Empty)
            {
                intrusionAreaID = data.GetValueOrDefault<Guid>("SourceEntityGuid");
            }

            // If no intrusion area entity exists for the guid (including Guid.Empty when neither
            // key is set), Build returns null and no content is created.
            IBOIntrusionArea intrusionArea = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaID);
            if (intrusionArea != null)
            {
                retVal = new IntrusionAreaContent(intrusionAreaID);
                // The content is initialized on the workspace before any camera sub-content is
                // merged into it.
                retVal.Initialize(workspace);

                // Without the tile content builder service, the content holds only the area itself
                // and no camera sub-contents.
                ITileContentBuilderService tileContentBuilderService =
                    workspace.Services.Get<ITileContentBuilderService>();

                if (tileContentBuilderService != null)
                {
                    foreach (var camera in intrusionArea.Cameras)
                    {
                        // Each camera of the area gets sub-contents built from the same fields
                        // collection. A null result for a camera is skipped, and every content
                        // that is returned is merged into this group.
                        var cameraContents = tileContentBuilderService.BuildSubContents(camera, data);
                        if (cameraContents != null)
                        {
                            foreach (var camContent in cameraContents)
                            {
                                retVal.Merge(camContent);
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        #endregion

        #region Properties and Accessors
        /// <summary>
        /// Gets whether this content can be serialized.
        /// </summary>
        public override bool IsSerializable => true;

        /// <summary>
        /// Gets the intrusion area guid associated with this content.
        /// </summary>
        public Guid IntrusionArea
        {
            // The area guid is the content's entity guid; there is no separate backing field.
            get { return EntityGuid; }
            protected set
            {
                // Writing both EntityGuid and the "IntrusionAreaGuid" field keeps the field
                // collection and the entity id in agreement after any assignment through this
                // setter.
                EntityGuid = value;
                EnsureFieldValue("IntrusionAreaGuid", value);
            }
        }

        /// <summary>
        /// Gets whether this intrusion area supports arming with a custom timer.
        /// </summary>
        public bool SupportsConfigurableArmingDelay
        {
            // Reads the read-only dependency property; the private setter must go through the key,
            // because a read-only property cannot be set by its DependencyProperty alone.
            get { return (bool) GetValue(SupportsConfigurableArmingDelayPropertyKey.DependencyProperty); }
            private set { SetValue(SupportsConfigurableArmingDelayPropertyKey, value); }
        }

        #endregion

        #region Serialization
        /// <summary>
        /// Serializes content surrogate for transmission over the Communication Framework.
        /// </summary>
        /// <returns>A serializable surrogate instance.</returns>
        public override object SerializeSurrogate()
        {
            // Fills a new data-contract surrogate through FillSerializationData, which stores the
            // base content data and then IntrusionArea.
            IntrusionAreaContentSerializationData data = new IntrusionAreaContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <summary>
        /// Recreates Content from a serialization surrogate.
        /// </summary>
        /// <param name="workspace">Active instance of the Workspace.</param>
        /// <param name="obj">Serializable Surrogate instance.</param>
        /// <returns>Recreated Content from the surrogate.</returns>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // A surrogate of another type reaches ApplySerializationData as null. The same
            // instance is then returned as the recreated content.
            ApplySerializationData(obj as IntrusionAreaContentSerializationData);

            return this;
        }

        /// <summary>
        /// Serializes content surrogate for drag/drop transmission over the Communication Framework.
        /// </summary>
        /// <returns>A serializable surrogate instance.</returns>
        public override object SerializeDragDropSurrogate()
        {
            // Drag/drop uses its own XML-attribute surrogate, filled by
            // FillDragDropSerializationData instead of the data-contract path.
            IntrusionAreaContentSerializationDragDropData data = new IntrusionAreaContentSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        #endregion

        #region Content overrides
        protected override void Initialize()
        {
            base.Initialize();
            // The capability is recomputed on every call. If the area entity is not found, the
            // property is set to false and does not keep an earlier value.
            bool supportsArmingWithDelay = false;
            var intrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
            if (intrusionArea != null)
            {
                // HasFlag tests only the SupportsConfigurableArmingDelay bit; other capability
                // bits don't affect the result.
                supportsArmingWithDelay =
                    intrusionArea.Capabilities.HasFlag(IntrusionAreaCapabilities.SupportsConfigurableArmingDelay);
            }
            SupportsConfigurableArmingDelay = supportsArmingWithDelay;
        }

        /// <summary>
        /// Evaluates if the given command is available to execute.
        /// </summary>
        /// <param name="command">The command to evaluate.</param>
        /// <param name="args">Arguments passed to the evaluate command.</param>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // With no proxy, or a proxy that is logged off, the method returns without setting
            // CanExecute or Handled and without consulting the base class, so args keep the values
            // they arrived with.
            var isLoggedOn = Proxy != null && Proxy.IsLoggedOn;
            if (!isLoggedOn)
            {
                return;
            }

            // Plain arm needs an ArmingData parameter that describes the arming to check. Any
            // other parameter, including null, disables the command, and the command is still
            // marked handled.
            if (command.Id == WorkspaceCommands.IntrusionAreaArm)
            {
                var armingData = args.Parameter as ArmingData;
                if (armingData != null)
                {
                    args.CanExecute = IntrusionValidation.CanArmIntrusionArea(Workspace, IntrusionArea, armingData);
                    args.Handled = true;
                }
                else
                {
                    args.CanExecute = false;
                    args.Handled = true;
                }
            }

            // Disarm is validated with Guid.Empty as the third argument, whatever the parameter
            // is.
            if (command.Id == WorkspaceCommands.IntrusionAreaDisarm)
            {
                args.CanExecute = IntrusionValidation.CanDisarmIntrusionArea(Workspace, IntrusionArea, Guid.Empty);
                args.Handled = true;
            }

            if (command.Id == WorkspaceCommands.IntrusionAreaMasterArm)
            {
                // A string parameter of any value selects delayed master arming for validation;
                // any other parameter, including null, selects instant master arming. The
                // command's own name is set as the displayed name.
                ArmingData armingData = args.Parameter is string
                    ? ArmingData.DelayedMaster()
                    : ArmingData.InstantMaster();
                args.OverridenName = command.Name;
                args.CanExecute = IntrusionValidation.CanArmIntrusionArea(Workspace, IntrusionArea, armingData);
                args.Handled = true;
            }

            if (command.Id == WorkspaceCommands.IntrusionAreaPerimeterArm)
            {
                // Same rule as the master case, with perimeter scope: a string gives
                // DelayedPerimeter, anything else gives InstantPerimeter.
                ArmingData armingData = args.Parameter is string
                    ? ArmingData.DelayedPerimeter()
                    : ArmingData.InstantPerimeter();

                args.OverridenName = command.Name;
                args.CanExecute = IntrusionValidation.CanArmIntrusionArea(Workspace, IntrusionArea, armingData);
                args.Handled = true;
            }

            if (command.Id == WorkspaceCommands.IntrusionAreaTriggerAlarm)
            {
                args.OverridenName = command.Name;
                // Trigger, silence and acknowledge are checked only against the area guid; their
                // parameter plays no part.
                args.CanExecute = IntrusionValidation.CanTriggerIntrusionAlarm(Workspace, IntrusionArea);
                args.Handled = true;
            }

            // Check whether silence alarm command is available
            if (command.Id == WorkspaceCommands.IntrusionAreaSilenceAlarm)
            {
                args.OverridenName = command.Name;
                args.CanExecute = IntrusionValidation.CanSilenceIntrusionAreaAlarm(Workspace, IntrusionArea);
                args.Handled = true;
            }

            // Check whether ack intrusion alarm command is available
            if (command.Id == WorkspaceCommands.IntrusionAreaAckAlarm)
            {
                args.OverridenName = command.Name;
                args.CanExecute = IntrusionValidation.CanAcknowledgeIntrusionAreaAlarm(Workspace, IntrusionArea);
                args.Handled = true;
            }

            // Commands that none of the blocks above matched fall through to the base class.
            // Matched commands never reach it, because every matching branch sets Handled to true.
            if (args.Handled == false)
            {
                base.EvaluateCommand(command, args);
            }
        }

        /// <summary>
        /// Executes the given command.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="args">Arguments passed to the execute command.</param>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Check if Logged on
            if (Proxy == null || !Proxy.IsLoggedOn)
            {
                // When not logged on, nothing runs and the base class is not called.
                return;
            }

            // Process arm intrusion area
            if (command.Id == WorkspaceCommands.IntrusionAreaArm)
            {
                // Get intrusion area entity and check if its not null
                var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
                // This branch leaves Handled unset, so after arming, or when the area or the
                // ArmingData is missing, the command also goes on to base.ExecuteCommand.
                if (area != null)
                {
                    // Execute arm command
                    var armingData = args.Parameter as ArmingData;
                    if (armingData != null)
                    {
                        area.ArmZone(armingData);
                    }
                }
            }
            // Process disarm intrusion area
            else if (command.Id == WorkspaceCommands.IntrusionAreaDisarm)
            {
                // Get intrusion area entity and check if its not null
                var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
                if (area != null)
                {
                    // Execute disarm command
                    area.DisarmZone();
                }

                // Handled is set even when the area is not found, so a missing area ends the
                // command here without reaching the base class.
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.IntrusionAreaTriggerAlarm)
            {
                // Get intrusion area entity and check if its not null
                var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
                if (area != null)
                {
                    // Execute trigger command
                    area.TriggerIntrusionAlarm();
                }

                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.IntrusionAreaMasterArm)
            {
                // Get intrusion area entity and check if its not null
                var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
                if (area != null)
                {
                    // A string parameter asks for a choice among arming options. Any other
                    // parameter arms the master scope instantly, with no prompt and no validation
                    // call on this path.
                    if (args.Parameter is string)
                    {
                        // The candidates are the master-scope entries of OrderedArmings whose
                        // timing is not None, passed through IntrusionValidation so that only the
                        // armings valid for this area remain.
                        var armings =
                            IntrusionValidation.FilterInvalidArmings(Workspace, area.EntityGuid,
                                    ArmingData.OrderedArmings
                                        .Where(x => x.Scope == ArmingData.ArmScope.Master &&
                                                    x.Timing != ArmingData.ArmTiming.None)
                                        .ToList())
                                .ToList();
                        // A single valid option that is instant is applied directly, with no
                        // dialog. A single delayed option, or two or more options, opens the
                        // dialog. Zero valid options arm nothing.
                        if (armings.Count == 1 && armings.First().Timing == ArmingData.ArmTiming.Instant)
                        {
                            area.ArmZone(armings.First());
                        }
                        else if (armings.Count > 0)
                        {
                            // Display options
                            using (var dialog = new ArmIntrusionAreaDialog())
                            {
                                dialog.Initialize(Workspace, armings, false);
                                // ArmZone runs only if the dialog returns true and yields a
                                // non-null ArmingData; cancelling or closing the dialog arms
                                // nothing. The using block disposes the dialog afterwards.
                                if (dialog.ShowDialog().GetValueOrDefault())
                                {
                                    var arming = dialog.ArmingData;
                                    if (arming != null)
                                    {
                                        area.ArmZone(arming);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        area.ArmZone(ArmingData.InstantMaster());
                    }
                }

                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.IntrusionAreaPerimeterArm)
            {
                // Get intrusion area entity and check if its not null
                var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
                if (area != null)
                {
                    // Same flow as master arm, with perimeter-scope candidates and
                    // InstantPerimeter as the direct case for non-string parameters.
                    if (args.Parameter is string)
                    {
                        var armings =
                            IntrusionValidation.FilterInvalidArmings(Workspace, area.EntityGuid,
                                    ArmingData.OrderedArmings
                                        .Where(x => x.Scope == ArmingData.ArmScope.Perimeter &&
                                                    x.Timing != ArmingData.ArmTiming.None)
                                        .ToList())
                                .ToList();
                        if (armings.Count == 1 && armings.First().Timing == ArmingData.ArmTiming.Instant)
                        {
                            area.ArmZone(armings.First());
                        }
                        else if (armings.Count > 0)
                        {
                            // Display options
                            using (var dialog = new ArmIntrusionAreaDialog())
                            {
                                dialog.Initialize(Workspace, armings, false);
                                if (dialog.ShowDialog().GetValueOrDefault())
                                {
                                    var arming = dialog.ArmingData;
                                    if (arming != null)
                                    {
                                        area.ArmZone(arming);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        area.ArmZone(ArmingData.InstantPerimeter());
                    }
                }

                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.IntrusionAreaSilenceAlarm)
            {
                // Get intrusion area entity and check if its not null
                var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
                // Silence runs only when the area exists and reports the SilenceAlarm capability.
                // Otherwise nothing happens, but the command is still marked handled.
                var isSilenceCommandSupported = area != null &&
                                                area.Capabilities.HasFlag(IntrusionAreaCapabilities.SilenceAlarm);
                if (isSilenceCommandSupported)
                {
                    area.SilenceIntrusionAlarm();
                }

                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.IntrusionAreaAckAlarm)
            {
                // Get intrusion area entity and check if its not null
                var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(IntrusionArea);
                // Same gating as silence, using the AcknowledgeAlarm capability.
                var isAckAlarmCommandSupported = area != null &&
                                                 area.Capabilities.HasFlag(IntrusionAreaCapabilities.AcknowledgeAlarm);
                if (isAckAlarmCommandSupported)
                {
                    area.AcknowledgeIntrusionAlarm();
                }

                args.Handled = true;
            }

            // Reached by unmatched commands and by plain arm, which never sets Handled.
            if (!args.Handled)
            {
                base.ExecuteCommand(command, args);
            }
        }

        /// <summary>
        /// Clone logic goes here.
        /// </summary>
        /// <remarks>This method is invoked if <see cref="Content.Clone"/> is called.</remarks>
        protected override void CloneCore(IContent clone)
        {
            // Base cloning runs first. The area guid is then copied through its setter, which also
            // writes the "IntrusionAreaGuid" field, and the capability flag is copied as it is.
            base.CloneCore(clone);

            var intrusionAreaContent = clone as IntrusionAreaContent;
            // A clone of another type receives only the base data.
            if (intrusionAreaContent != null)
            {
                intrusionAreaContent.IntrusionArea = IntrusionArea;
                intrusionAreaContent.SupportsConfigurableArmingDelay = SupportsConfigurableArmingDelay;
            }
        }

        /// <summary>
        /// Applies drag/drop specific data.
        /// </summary>
        /// <param name="workspace">Active instance of the Workspace.</param>
        /// <param name="data">Container object holding data to apply.</param>
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            // Base drag/drop data is applied before the area guid. A data object of another type
            // applies only the base part.
            base.ApplyDragDropSerializationData(workspace, data);
            var intrusionAreaData = data as IntrusionAreaContentSerializationDragDropData;
            if (intrusionAreaData != null)
            {
                IntrusionArea = intrusionAreaData.IntrusionArea;
            }
        }

        /// <summary>
        /// Applies specific data to serialize this object.
        /// </summary>
        /// <param name="data">Container object holding data to apply.</param>
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);
            var intrusionAreaData = data as IntrusionAreaContentSerializationData;
            if (intrusionAreaData != null)
            {
                // Assigning through the setter updates both EntityGuid and the "IntrusionAreaGuid"
                // field from the restored guid.
                IntrusionArea = intrusionAreaData.IntrusionArea;
            }
        }

        /// <summary>
        /// Fills drag/drop specific data.
        /// </summary>
        /// <param name="data">Container object holding data to populate.</param>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);
            var intrusionAreaData = data as IntrusionAreaContentSerializationDragDropData;
            if (intrusionAreaData != null)
            {
                intrusionAreaData.IntrusionArea = IntrusionArea;
            }
        }

        /// <summary>
        /// Populates specific data to serialize this object.
        /// </summary>
        /// <param name="data">Container object holding data to populate.</param>
        protected override void FillSerializationData(ContentSerializationData data)
        {
            // Counterpart of ApplySerializationData: the guid written here is the one that method
            // reads back.
            base.FillSerializationData(data);
            var intrusionAreaData = data as IntrusionAreaContentSerializationData;
            if (intrusionAreaData != null)
            {
                intrusionAreaData.IntrusionArea = IntrusionArea;
            }
        }
        #endregion

        #region Types Definition

        /// <summary>
        /// Application specific serialization surrogate object that is used by the
        /// Serialization Service to ensure data serialization.
        /// </summary>
        [DataContract(Name = "IntrusionAreaContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        [BackwardCompatibilityIgnore]
        [SerializationServiceSurrogate(typeof(IntrusionAreaContent))]
        protected class IntrusionAreaContentSerializationData : TileContentGroupSerializationData
        {
            #region Public Properties

            /// <summary>
            /// Gets or sets intrusion area unique identifier.
            /// </summary>
            [DataMember(Name = "IntrusionArea")]
            public Guid IntrusionArea { get; set; }

            #endregion
        }

        #endregion

        /// <summary>
        /// XML form used for drag/drop: the guid is written as an IntrusionArea attribute on an
        /// element typed IntrusionAreaContent.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(IntrusionAreaContent))]
        [BackwardCompatibilityIgnore]
        [XmlType("IntrusionAreaContent")]
        public class IntrusionAreaContentSerializationDragDropData : TileContentGroupSerializationDragDropData
        {
            #region Public properties

            /// <summary>
            /// Gets or sets intrusion area identifier
            /// </summary>
            [XmlAttribute("IntrusionArea")]
            public Guid IntrusionArea { get; set; }

            #endregion
        }
    }
}
