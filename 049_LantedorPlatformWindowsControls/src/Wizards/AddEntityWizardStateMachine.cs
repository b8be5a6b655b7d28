/*
 * Drives the shared part of wizards that add one entity type to the workspace. A subclass fills an
 * AddEntityOutcome in CreateEntity(outcome) and can call PostCreation for each entity to name it,
 * fill custom fields, pick a partition and move it under a parent. The public CreateEntity then
 * assigns a partition if none is set, saves pending changes or rolls them back, and publishes an
 * AddEntityWizardStateMachineOutput. DesiredPartitions, set directly or by UpdateDesiredPartitions
 * from the selected tree item, feeds CanAddToPartition, GetDesiredPartitions and
 * AssignToPartition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Common.Core.SpecificEntities;
using Lantedor.Platform.Routables.Services.Proxy;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Privileges;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Extensions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Forms.Views.Relations.Entities;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    public abstract class AddEntityWizardStateMachine : WorkspaceDependantWizardStateMachine
    {
        #region Fields

        /// <summary>
        /// Fixed at construction; it drives the privilege lookups, the custom-field lookup and the
        /// type names shown in outcome text.
        /// </summary>
        private readonly EntityType m_entityTypeToCreate;

        /// <summary>
        /// Set by subclasses. PostCreation reads the name, description and partition choice from it
        /// whenever ShowWizardDialog is true, so it must be set in that case.
        /// </summary>
        protected BasicInfoPage m_wpBasicInfoPage;
        /// <summary>
        /// May stay null, in which case PostCustomFieldCreation, PreCustomFieldCreation and
        /// PopulateStepTree skip custom fields.
        /// </summary>
        protected CustomFieldPage m_wpCustomFields;

        #endregion

        /// <summary>
        /// This protected constructor is defining the creation flow
        /// and clearly identify the start point, the steps and the end point
        /// </summary>
        /// <param name="workspace">The Workspace object that this creation workflow will act upon</param>
        /// <param name="entityTypeToCreate">The type of the entity to create</param>
        /// <param name="inputState">The inputstate of the added walk</param>
        protected AddEntityWizardStateMachine(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityType entityTypeToCreate, object inputState) : base(workspace)
        {
            m_entityTypeToCreate = entityTypeToCreate;
            InputState = inputState;
            // Computed once through Proxy, so the base constructor must already have made Proxy
            // usable; the private setter is used only here, so the value never changes afterwards.
            HasCustomFields = GetHasCustomFields();
        }

        /// <summary>
        /// Holds the ids of the partitions the new entity should join. It is null until set, and
        /// GetDesiredPartitions iterates it without a null check, so it must be set before that
        /// call.
        /// </summary>
        public List<Guid> DesiredPartitions { get; set; }

        /// <summary>
        /// Holds the entity the new entity is placed under; Guid.Empty means none has been chosen,
        /// and PostCreation may replace it.
        /// </summary>
        public Guid ParentEntity { get; set; }

        public Guid ParentPartition { get; set; }

        public virtual bool CanAddToPartition
        {
            get
            {
                // Starts false and is OR-ed with each grant, so one granting partition is enough
                // and the loop stops there. A missing workspace, proxy or list, an empty list, or
                // ids that no longer resolve all give false.
                bool fResult = false;
                if ((Workspace != null) && (Proxy != null) && (DesiredPartitions != null))
                {
                    // Gets the privilege id for adding this entity type, which is then checked for
                    // the current user in each partition.
                    Guid guidPrivilege = Lantedor.Directory.Proxy.Privileges.SecurityManager.
                        GetPrivilegeId(EntityTypeToCreate, EntityAccessLevel.Add);
                   
                    foreach (Guid guidPartition in DesiredPartitions)
                    {
                        IBOPartition oPartition = Proxy.EntityManager.GetEntity<IBOPartition>(guidPartition);
                        if (oPartition != null)
                        {
                            PrivilegeInfo oInfo = oPartition.UserHasEntityPrivilege(Proxy.CurrentUserGuid, guidPrivilege);
                            fResult |= oInfo.IsGranted;
                            if (fResult)
                            {
                                break;
                            }
                        }
                    }
                }

                return fResult;
            }
        }

        public bool EnableIME
        {
            // Only the User entity type turns IME input off.
            get { return m_entityTypeToCreate != EntityType.User; }
        }

        public EntityType EntityTypeToCreate
        {
            get { return m_entityTypeToCreate; }
        }

        public bool HasCustomFields { get; private set; }

        /// <summary>
        /// Method that actually creates the entity and returns if the entity was successfully created
        /// </summary>
        /// <returns>true if the creation was a success, false otherwise</returns>
        public override bool CreateEntity()
        {
            // Uses a fresh outcome for each call, so results from an earlier run never mix in.
            // Output is cleared first, so an exception in the subclass step leaves no stale
            // result.
            var outcome = new AddEntityOutcome();
            Output = null;
            // Calls the subclass hook that creates the entities and records the atomic outcomes.
            CreateEntity(outcome);
            var fResult = outcome.Succeeded;
            // Nothing is saved when a step failed. When the entity manager holds no pending
            // changes, a successful result is kept without a save.
            if (fResult && Proxy.EntityManager.HasChanges)
            {
                // AssignToPartition returns true at once when the first created entity already has
                // partitions, so a partition is only added here when earlier steps set none.
                if (AssignToPartition(outcome))
                {
                    SystemError datastoreError;
                    // The result of the data store update becomes the overall result.
                    fResult = Proxy.EntityManager.UpdateDS(out datastoreError);
                    if (datastoreError != null)
                    {
                        EmoMessageBox.Show(TLanguage.GetString(1307), TLanguage.GetString(datastoreError.ResourceId),
                            TLanguage.GetString(19), EmoMessageBoxImage.Error);
                    }
                }
                else
                {
                    fResult = false;
                }
            }

            if (!fResult)
            {
                // Any failure, whether in a step, in the partition assignment or in the save,
                // discards all pending changes in the entity manager.
                Proxy.EntityManager.Rollback();
            }

            // The created-entity list is shared with the outcome, not copied. A jump is requested
            // only on success, and a rename after creation is requested only for a successful run
            // without the dialog, where the entity got a default name.
            Output = new AddEntityWizardStateMachineOutput(fResult, outcome.CreatedEntities,
                fResult && !ShowWizardDialog);
            return fResult;
        }

        /// <summary>
        /// Empty by default. Overrides create the entities and fill the outcome, and must record at
        /// least one created entity, because AssignToPartition indexes the first one.
        /// </summary>
        public virtual void CreateEntity(AddEntityOutcome outcome)
        {
        }

        public List<IBOPartition> GetDesiredPartitions()
        {
            // Ids that no longer resolve to a partition are skipped, so the result may be shorter
            // than DesiredPartitions or empty.
            List<IBOPartition> oDesiredPartitions = new List<IBOPartition>();
            foreach (Guid guidPartition in DesiredPartitions)
            {
                IBOPartition oPartition = Proxy.EntityManager.GetEntity<IBOPartition>(guidPartition);
                if (oPartition != null)
                {
                    oDesiredPartitions.Add(oPartition);
                }
            }

            return oDesiredPartitions;
        }

        public override void PopulateStepTree()
        {
            base.PopulateStepTree();

            // Drops the custom-fields step when the page has no fields; the step list is rebuilt
            // as a new collection and assigned back through the setter.
            if ((m_wpCustomFields != null) && !m_wpCustomFields.HasCustomFields &&
                WizardDialog.WizardSteps.Contains(m_wpCustomFields.Step))
            {
                var remainingSteps = new List<IWizardStep>(WizardDialog.WizardSteps);
                remainingSteps.Remove(m_wpCustomFields.Step);
                WizardDialog.WizardSteps = new System.Collections.ObjectModel.Collection<IWizardStep>(remainingSteps);
            }
        }

        public void UpdateDesiredPartitions(BrowserItem parentItem)
        {
            // The system configuration item maps to the root partition, an item with a specific
            // partition uses that partition, a partition item uses itself, and any other item
            // lends its own partitions. For example, an item whose only partition is the system
            // partition ends with an empty list after the removal below, so the root partition is
            // used.
            List<Guid> oDesired = new List<Guid>();
            if (parentItem != null)
            {
                if (parentItem.Entity.EntityGuid == Guids.SystemConfiguration)
                {
                    oDesired.Add(Guids.RootPartition);
                }
                else if (parentItem.SpecificPartition != Guid.Empty)
                {
                    oDesired.Add(parentItem.SpecificPartition);
                }
                else if (parentItem.Entity.Type == EntityType.Partition)
                {
                    // The parent is itself a partition
                    oDesired.Add(parentItem.Guid);
                }
                else
                {
                    // No specific partition, so take the partitions of the parent
                    oDesired.AddRange(parentItem.Entity.Partitions);
                }
            }

            // We don't want the system partition
            if (oDesired.Contains(Guids.SystemPartition))
            {
                oDesired.Remove(Guids.SystemPartition);
            }

            // No partition found, we take the root one
            if (oDesired.Count == 0)
            {
                oDesired.Add(Guids.RootPartition);
            }

            // Set before the check below because CanAddToPartition reads this property.
            DesiredPartitions = oDesired;

            // Are we in site context and (for some strange reason) don't have privilege for that partition (and whatever)?
            // Let's just use our default partition(s) (which we actually have access to)
            if (!FeatureAvailabilityManager.Instance.IsAvailable(new[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
            {
                if (!CanAddToPartition)
                {
                    Guid guidPrivilege;
                    Workspace.Privileges.GetAccessLevelOnEntityType(EntityAccessLevel.Add, EntityTypeToCreate, out guidPrivilege);

                    ICollection<Guid> desiredPartitions;
                    Workspace.Privileges.GetPartitionsWithPrivilege(guidPrivilege, out desiredPartitions);

                    if (desiredPartitions.Count > 0)
                    {
                        DesiredPartitions = desiredPartitions.First().ObjectToList();
                    }
                }
            }
        }

        protected virtual bool AssignToPartition(AddEntityOutcome outcome)
        {
            var fAssignedToDesiredPartition = false;
            // Only the first created entity is placed; the list indexer throws when no entity was
            // recorded.
            var oEntity = Proxy.EntityManager.GetEntity<IBOEntity>(outcome.CreatedEntities[0].EntityGuid);
            if (oEntity != null)
            {
                // An entity that already belongs to a partition is accepted as it is, and nothing
                // is added.
                if (oEntity.Partitions.Count > 0)
                {
                    return true;
                }

                string strPartition = string.Empty;

                if (DesiredPartitions != null)
                {
                    // Adds the entity to each desired partition in turn and stops at the first
                    // refusal, keeping that partition's name for the message. Unresolved ids are
                    // skipped without changing the flag.
                    foreach (Guid desiredPartition in DesiredPartitions)
                    {
                        IBOPartition oParentPartition = Proxy.EntityManager.GetEntity<IBOPartition>(desiredPartition);
                        if (oParentPartition != null)
                        {
                            fAssignedToDesiredPartition = oParentPartition.AddChild(oEntity.EntityGuid);
                            if (!fAssignedToDesiredPartition)
                            {
                                strPartition = oParentPartition.Name;
                                break;
                            }
                        }
                    }
                }
                
                // With no desired partitions a general error is shown; otherwise the name of the
                // refusing partition is shown. A missing entity returns false without any message.
                if (!fAssignedToDesiredPartition)
                {
                    if ((DesiredPartitions == null) || (DesiredPartitions.Count == 0))
                    {
                        EmoMessageBox.Show(TLanguage.GetString(5935), TLanguage.GetString(100), TLanguage.GetString(25), EmoMessageBoxImage.Error);
                    }
                    else
                    {
                        EmoMessageBox.Show(TLanguage.GetString(4210), strPartition, TLanguage.GetString(25), EmoMessageBoxImage.Error);
                    }
                }
            }

            return fAssignedToDesiredPartition;
        }

        /// <summary>
        /// Builds a tree node in the fixed summary style and attaches it to parent when one is
        /// given; a null parent returns a detached node. FindResource throws if the style key is
        /// not among the application resources.
        /// </summary>
        protected TreeViewItem CreateSummaryItem(TreeViewItem parent, string text)
        {
            TreeViewItem item = new TreeViewItem();

            // Set specific style for non-modifiable elements
            item.Style = (Style)Application.Current.FindResource("PianoGlassTreeViewItem");
            item.Header = text;
            if (parent != null)
            {
                parent.Items.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Shows the pair as "text: value"; for example, "Name" and "Door 1" become "Name: Door 1".
        /// </summary>
        protected TreeViewItem CreateSummaryItem(TreeViewItem parent, string text, string value)
        {
            return CreateSummaryItem(parent, string.Format("{0}: {1}", text, value));
        }

        protected virtual string GetDefaultCreationEntityName(IBOEntity entity)
        {
            // Fills the resource format with the lower-cased display name of the entity's type.
            return string.Format(TLanguage.GetString(8793),
                TLanguage.GetString(GlobalTypes.GetEntityDefinition(entity.Type).NameResourceID).ToLower());
        }

        /// <summary>
        /// Finishes one created entity and records its atomic outcome. With the dialog, the entity
        /// takes the page's name, description, custom fields and partition; without it, the entity
        /// gets a default name and the default parent. The entity is then moved under ParentEntity
        /// through the relation managers. A null entity, a failed partition step or a non-empty
        /// error clears the outcome's created list and records a failure.
        /// </summary>
        protected void PostCreation(ref AddEntityOutcome oOutcome, IBOEntity entity, string errorMessage)
        {
            bool fAssignedToDesiredPartition = false;
            bool fSuccessfullCreation = errorMessage == string.Empty;
            // On success the description is a resource label and the type name joined by " - ";
            // otherwise the error message is used as given.
            string strOutcomeDescription = string.IsNullOrEmpty(errorMessage)
                ? string.Format("{0} - {1}", TLanguage.GetString(518),
                    TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityTypeToCreate).NameResourceID))
                : errorMessage;

            if (entity != null)
            {
                // Recorded before any later step, so a failure below must clear it again.
                oOutcome.CreatedEntities.Add(new AddEntityWizardStateMachineOutput.EntityCreationInfo(entity.EntityGuid, entity.Type));

                if (ShowWizardDialog)
                {
                    entity.Name = m_wpBasicInfoPage.EntityName;
                    entity.Description = m_wpBasicInfoPage.EntityDescription;

                    PostCustomFieldCreation(entity, m_wpCustomFields);

                    // The page reports whether it placed the entity in a desired partition, and
                    // that flag decides below whether the parent move still runs for
                    // non-hierarchical types.
                    if (!m_wpBasicInfoPage.AddToPartition(oOutcome, entity, out fAssignedToDesiredPartition))
                    {
                        fSuccessfullCreation = false;
                        strOutcomeDescription = "0x00102";
                    }
                }
                else
                {
                    // If none has been specified, then we used the default parent for the the entity
                    ParentEntity = ParentPartition;

                    // When going for the default creation, we'll base the default name on resources
                    entity.Name = GetDefaultCreationEntityName(entity);
                }

                // If no parent has been specified, but we're dealing with a type of entity that is 
                // normally hierarchical, we'll create it on the system configuration.
                if (ParentEntity == Guid.Empty && GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type))
                {
                    ParentEntity = Synergis.Common.Guids.SystemConfiguration;
                }

                bool isEntityHierarchical = GlobalTypes.HierarchichalEntityTypes.Contains(EntityTypeToCreate);
                // Moves the entity when a parent is set and either no desired partition took it or
                // its type is hierarchical; a non-hierarchical entity that the page already placed
                // in a partition stays where it is.
                if (ParentEntity != Guid.Empty && (!fAssignedToDesiredPartition || isEntityHierarchical))
                {
                    IBOEntity oNewParent = Proxy.EntityManager.GetEntity<IBOEntity>(ParentEntity);
                    if (oNewParent != null)
                    {
                        // We're "re-arranging" the selected partition if the selected "parent" is not a partition
                        if (oNewParent.Type != EntityType.Partition)
                        {
                            // A parent that is not a partition does not place the entity in any
                            // partition, so the desired partitions are applied here; this acts on
                            // the outcome's first created entity.
                            AssignToPartition(oOutcome);
                        }

                        EntityRelation oNewRel = EntityRelation.GetManager(oNewParent.Type, Workspace);
                        // A parent type without a relation manager falls back to the default
                        // partition as the parent; if that also does not resolve, nothing is
                        // moved.
                        if (oNewRel == null)
                        {
                            oNewParent = Proxy.EntityManager.GetEntity<IBOEntity>(ParentPartition);
                            if (oNewParent != null)
                            {
                                oNewRel = EntityRelation.GetManager(oNewParent.Type, Workspace);
                            }
                        }

                        // Both checks must pass: the manager allows this parent-child pair, and it
                        // lists the entity's type.
                        if (oNewRel != null && oNewRel.SupportsAdd(oNewParent, entity))
                        {
                            if (oNewRel.SupportedTypes.Contains(entity.Type))
                            {
                                // Detaches the entity from each other hierarchical parent whose
                                // manager allows removal, so it ends up only under the new parent.
                                // A Program moved from one partition to another keeps its old
                                // partition link.
                                foreach (Guid guidEntity in entity.HierarchicalParents)
                                {
                                    // No need to remove the parent
                                    if (ParentEntity != guidEntity)
                                    {
                                        IBOEntity oExistingParent = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);

                                        // Discard some hierarchical relations
                                        if (oExistingParent != null)
                                        {
                                            if ((oExistingParent.Type == EntityType.Partition && oNewParent.Type == EntityType.Partition && entity.Type == EntityType.Program) == false)
                                            {
                                                EntityRelation oOldRel = EntityRelation.GetManager(oExistingParent.Type, Workspace);
                                                if (oOldRel != null && oOldRel.SupportsRemove(oExistingParent, entity))
                                                {
                                                    oOldRel.RemoveChild(oExistingParent, entity);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Runs after the removals.
                                oNewRel.AddChild(oNewParent, entity);
                            }
                        }
                    }
                }
            }
            else
            {
                fSuccessfullCreation = false;
                strOutcomeDescription = "0x00101";
            }
            
            // Because we want to be able to create as many entity as possible, we don't clear everything here.
            if (!fSuccessfullCreation)
            {
                // On failure, the Output built later lists no created entities.
                oOutcome.CreatedEntities.Clear();
            }

            // Failure text becomes "label: reason", with resource 222 as the label.
            oOutcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(fSuccessfullCreation,
                fSuccessfullCreation ? strOutcomeDescription : string.Format("{0}: {1}", TLanguage.GetString(222), strOutcomeDescription)));
        }

        /// <summary>
        /// Post the custom fields creation (after CreateEntity)
        /// </summary>
        protected void PostCustomFieldCreation(IBOEntity entity, CustomFieldPage customFieldPage)
        {
            // Does nothing when the entity or the page is null.
            if (entity != null && customFieldPage != null)
            {
                foreach (TypedFieldItemValueBase customFieldItem in customFieldPage.CustomFields)
                {
                    //Retrieves the custom field row and convert it in pair
                    var cached = customFieldItem as ICustomFieldCachedData;
                    if (cached != null)
                    {
                        // Cached field items are updated from the entity before their value is
                        // converted and written.
                        cached.UpdateExtraData(entity);
                    }
                    XmlCustomField.ColumnKeyPair customField = customFieldItem.ToColumnKeyPair();
                    // Each field value is written to the entity by its custom field id and type.
                    CustomFieldHelper.SetCustomFieldValue(customField.CustomFieldGuid, customField.CustomFieldType,
                        entity, customField.Value);
                }
            }
        }

        /// <summary>
        /// Post CreateEntity but before the commit to the data store of these custom fields, display what will be set.
        /// </summary>
        protected void PreCustomFieldCreation(TreeViewItem root, CustomFieldPage customFieldPage)
        {
            if (root != null && customFieldPage != null)
            {
                if (customFieldPage.HasCustomFields && customFieldPage.HasCustomFields)
                {
                    // Adds one expanded group node with a child for each field that has a value;
                    // fields with a null value are left out of the summary.
                    var item = CreateSummaryItem(root, TLanguage.GetString(1823));

                    foreach (var se in customFieldPage.CustomFields)
                    {
                        if (se.Value != null)
                        {
                            CreateSummaryItem(item, se.Name, se.ValueAsText);
                        }
                    }

                    item.IsExpanded = true;
                }
            }
        }

        private bool GetHasCustomFields()
        {
            // A null or empty list means the type has no custom fields.
            IList<ICustomField> customFields =
                CustomFieldHelper.GetRelatedCustomFields(Proxy, m_entityTypeToCreate);
            return (customFields != null && customFields.Count > 0);
        }

        /// <summary>A wizard that starts from no input state (039's cardholder and cardholder group wizards).</summary>
        protected AddEntityWizardStateMachine(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityType entityTypeToCreate)
            : this(workspace, entityTypeToCreate, null)
        {
        }
    }
}
