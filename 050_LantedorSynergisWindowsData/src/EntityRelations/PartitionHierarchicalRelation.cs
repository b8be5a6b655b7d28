/*
 * Decides whether entities may be added to, removed from or copied into a partition, and carries
 * out the add or remove. AddChild and RemoveChild first change the partition's direct child list.
 * When the child is an area or a qualifying role, they then collect related area and role ids and
 * start a background task that expands them. A second task applies the expanded set to the parent
 * partition while a waiting dialog is shown, and the UI scheduler releases the dialog once that
 * work ends. SupportsAdd, SupportsRemove and HasAccess gate these operations on partition flags
 * and the logged-on user's access levels.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;
using Define = Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
   public sealed class PartitionHierarchicalRelation : EntityRelation
   {
      /// <summary>
      /// Fills the inherited SupportedTypes collection with the entity types a partition may hold.
      /// AddChild, RemoveChild and SupportsAdd each return false for a child whose type is not
      /// listed here.
      /// </summary>
      public PartitionHierarchicalRelation(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
         : base(workspace)
      {
         SupportedTypes.Add(EntityType.Camera);
         SupportedTypes.Add(EntityType.Cardholder);
         SupportedTypes.Add(EntityType.CardholderGroup);
         SupportedTypes.Add(EntityType.CardTemplate);
         SupportedTypes.Add(EntityType.Credential);
         SupportedTypes.Add(EntityType.ScheduleGroup);
         SupportedTypes.Add(EntityType.Door);
         SupportedTypes.Add(EntityType.DoorGroup);
         SupportedTypes.Add(EntityType.Area);
         SupportedTypes.Add(EntityType.ElevatorGroup);
         SupportedTypes.Add(EntityType.Entrance);
         SupportedTypes.Add(EntityType.DynamicAction);
         SupportedTypes.Add(EntityType.Server);
         SupportedTypes.Add(EntityType.Iso);
         SupportedTypes.Add(EntityType.Floor);
         SupportedTypes.Add(EntityType.Peer);
         SupportedTypes.Add(EntityType.IO);
         SupportedTypes.Add(EntityType.Trace);
         SupportedTypes.Add(EntityType.Threshold);
         SupportedTypes.Add(EntityType.Intercom);
         SupportedTypes.Add(EntityType.Plan);
         SupportedTypes.Add(EntityType.IntrusionPanelArea);
         SupportedTypes.Add(EntityType.IntrusionPanelZone);
         SupportedTypes.Add(EntityType.Remote);
         SupportedTypes.Add(EntityType.Role);
         SupportedTypes.Add(EntityType.Schedule);
         SupportedTypes.Add(EntityType.ScheduleTemplate);
         SupportedTypes.Add(EntityType.Site);
         SupportedTypes.Add(EntityType.Stopstack);
         SupportedTypes.Add(EntityType.DefaultZone);
         SupportedTypes.Add(EntityType.Video);
         SupportedTypes.Add(EntityType.ThresholdRule);
         SupportedTypes.Add(EntityType.AccessMonitorReport);
         SupportedTypes.Add(EntityType.ActivityReport);
         SupportedTypes.Add(EntityType.AlarmReport);
         SupportedTypes.Add(EntityType.Partition);
         SupportedTypes.Add(EntityType.Macro);
         SupportedTypes.Add(EntityType.ActionReport);
         SupportedTypes.Add(EntityType.HardwareAuditReport);
         SupportedTypes.Add(EntityType.PresenceReport);
         SupportedTypes.Add(EntityType.ActiveVisitorsReport);
         SupportedTypes.Add(EntityType.VisitReport);
         SupportedTypes.Add(EntityType.Image);
         SupportedTypes.Add(EntityType.VisitationReportTask);
         SupportedTypes.Add(EntityType.LocationReport);
         SupportedTypes.Add(EntityType.AggregationReport);
         SupportedTypes.Add(EntityType.CustomReport);
         SupportedTypes.Add(EntityType.Web);
         SupportedTypes.Add(EntityType.Hotlist);
         SupportedTypes.Add(EntityType.CreateReportTask);
         SupportedTypes.Add(EntityType.Intrusion);
         SupportedTypes.Add(EntityType.Zone);
         SupportedTypes.Add(EntityType.Dispatcher);
         SupportedTypes.Add(EntityType.IntrusionPanel);
      }

      /// <summary>
      /// Returns false without changes when the parent is not a partition or the child type is
      /// unsupported. Otherwise it adds the direct child and returns true as soon as any expansion
      /// tasks are started, so a later failure in those tasks does not change the result.
      /// </summary>
      public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
      {
         var parentPartition = parent as IBOPartition;

         if (parentPartition == null)
         {
            return false;
         }

         if (SupportedTypes.Contains(child.Type))
         {
            parent.AddChild(child.EntityGuid);

            // Expanding favorites for adding.
            var areas = new List<Guid>();
            var roles = new List<Guid>();

            // A federated directory area pulls in its master role, but only when that role's type
            // is in RolesWithPartitionRelatedChildren. The area's own guid is expanded in every
            // case.
            var area = child as IBOArea;

            if (area != null)
            {
               if (area.IsFederatedDirectory)
               {
                  var role = Proxy.EntityManager.GetEntity<IBORole>(area.Owners.MasterRole);
                  if (role != null && Define.GlobalTypes.RolesWithPartitionRelatedChildren.Contains(role.RoleType))
                  {
                     roles.Add(role.EntityGuid);
                     // From here on child is the role, so the continuation adds the role's guid
                     // rather than the area's. The area still reaches the partition through the
                     // areas list.
                     child = role;
                  }
               }
               areas.Add(area.EntityGuid);
            }
            else if ((child is IBORole)
               && Define.GlobalTypes.RolesWithPartitionRelatedChildren.Contains(((IBORole)child).RoleType))
            {
               var role = (IBORole)child;

               roles.Add(role.EntityGuid);

               // For a federation role, the root area named in its deserialized SpecificXml is
               // expanded too. Guid.Empty means there is none, and an area that is missing or not
               // a federated directory is skipped.
               if (role.RoleType == Define.RoleGuids.SecurityCenterFederation)
               {
                  var federation = XmlBusinessObjectBase.Deserialize<XmlFederation>(role.SpecificXml);
                  if (federation.RootAreaId != Guid.Empty)
                  {
                     var rootArea = Proxy.EntityManager.GetEntity<IBOArea>(federation.RootAreaId);
                     if (rootArea != null && rootArea.IsFederatedDirectory)
                     {
                        areas.Add(rootArea.EntityGuid);
                     }
                  }
               }
            }

            // For any other child, such as a camera, both lists stay empty. Only the direct child
            // is added, and no dialog or task is created.
            if (areas.Count > 0 || roles.Count > 0)
            {
               var waitingDlg = new EmoWaitingDlg(TLanguage.GetString(9324));
               // FromCurrentSynchronizationContext needs a current synchronization context, so
               // AddChild has to run on the UI thread. The dialog updates are posted back through
               // it.
               var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

               // The areas and roles lists are captured by the closure and must not be changed
               // after this point, because the pool thread reads them.
               var expandChildrenTask = Task<List<Guid>>.Factory.StartNew(() => ExpandChildrenForAdding(Proxy, areas, roles));
               expandChildrenTask.ContinueWith(x =>
               {
                  // The continuation runs on a pool thread; only closing the dialog is marshalled
                  // back to the UI scheduler captured above.
                  // A failed expansion still lets the child itself go through, so the dialog closes.
                  var entitiesAndChildren = x.Exception != null ? new List<Guid>() : expandChildrenTask.Result;
                  // The child guid (or the substituted role's guid) is appended after expansion.
                  // It is therefore applied even when the expansion threw and produced an empty
                  // list.
                  entitiesAndChildren.Add(child.EntityGuid);

                  // The expanded guids are applied to a one-element list that holds only the
                  // parent partition.
                  var addexpandedChildrenTask = Task.Factory.StartNew(() => AddChildrenExpanded(Proxy, entitiesAndChildren, new List<IBOPartition> { parentPartition }));
                  addexpandedChildrenTask.ContinueWith(y =>
                  {
                     waitingDlg.IsWaiting = false;
                     waitingDlg.WaitingMessages.Clear();
                  }, uiScheduler);
               });

               // The dialog is set up and shown after both tasks are already running, with the
               // active monitor's window as its owner.
               waitingDlg.Owner = this.Workspace.ActiveMonitor.Window;
               waitingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
               waitingDlg.ShowDialogIfNeeded();
            }
            return true;
         }
         return false;
      }

      /// <summary>
      /// Adds nothing unless the child is a role and queryId is 0. Federation roles are prefetched
      /// with NetworkValidScheduledLinks and every other role with HardwareValidScheduledLinks.
      /// </summary>
      public override void FillPrefetchQuery(EntityGuidQuery query, IBOEntity child, IBOEntity parent, int queryId)
      {
         var role = child as IBORole;
         if (role == null)
         {
            return;
         }

         if (queryId == 0)
         {
            if (role.RoleType == Define.RoleGuids.SecurityCenterFederation)
            {
               query.AddQuery(role.EntityGuid, role.Type, ValidFlags.NetworkValidScheduledLinks);
            }
            else
            {
               query.AddQuery(role.EntityGuid, role.Type, ValidFlags.HardwareValidScheduledLinks);
            }
         }
      }

      /// <summary>
      /// Removal is refused, before anything changes, when the child would in effect stay in this
      /// partition.
      /// </summary>
      public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
      {
         // If parent is the system configuration entity, then the parent is the root partition.
         if (parent != null && parent.EntityGuid == Guids.SystemConfiguration)
         {
            parent = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
         }

         var parentPartition = parent as IBOPartition;

         if (parentPartition == null)
         {
            return false;
         }

         if (newSpecificPartition == null)
         {
            // Example: when a door is moved to an area that itself belongs to this partition, the
            // door stays inside the partition, so nothing is removed.
            if (newParent != null
               && newParent.Type != EntityType.Partition
               && newParent.Partitions.Contains(parent.EntityGuid))
            {
               return false;
            }
         }
         else
         {
            // Moving to the same partition that is the current parent is not a removal.
            if (parent.EntityGuid == newSpecificPartition.EntityGuid)
            {
               return false;
            }
         }

         if (SupportedTypes.Contains(child.Type))
         {
            // The direct child is removed first. The expansion below then only widens the removal
            // to related entities.
            parent.RemoveChild(child.EntityGuid);

            // Expanding favorites for removing.
            var areas = new List<Guid>();
            var roles = new List<Guid>();

            var area = child as IBOArea;
            if (area != null)
            {
               if (area.IsFederatedDirectory)
               {
                  var role = Proxy.EntityManager.GetEntity<IBORole>(area.Owners.MasterRole);
                  if (role != null && Define.GlobalTypes.RolesWithPartitionRelatedChildren.Contains(role.RoleType))
                  {
                     roles.Add(role.EntityGuid);
                     child = role;
                  }
               }
               areas.Add(area.EntityGuid);
            }
            else if (child is IBORole)
            {
               var role = (IBORole)child;
               roles.Add(role.EntityGuid);

               var ssat = XmlBusinessObjectBase.Deserialize<XmlExternalSystem>(role.SpecificXml);
               if (ssat.DefaultParentArea != Guid.Empty)
               {
                  var rootArea = Proxy.EntityManager.GetEntity<IBOArea>(ssat.DefaultParentArea);
                  if (rootArea != null && rootArea.IsFederatedDirectory)
                  {
                     areas.Add(rootArea.EntityGuid);
                  }
               }
            }

            if (areas.Count > 0 || roles.Count > 0)
            {
               var waitingDlg = new EmoWaitingDlg(TLanguage.GetString(9327));
               var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

               var expandChildrenTask = Task<HashSet<Guid>>.Factory.StartNew(() => ExpandChildrenForRemoving(Proxy, areas, roles));
               expandChildrenTask.ContinueWith(x =>
               {
                  // A HashSet holds the child guid together with the expansion results. A guid
                  // that appears in both is applied once, and a failed expansion leaves only the
                  // child.
                  var entitiesAndChildren = new HashSet<Guid>();
                  entitiesAndChildren.Add(child.EntityGuid);

                  foreach (var e in x.Exception != null ? new HashSet<Guid>() : expandChildrenTask.Result)
                  {
                     entitiesAndChildren.Add(e);
                  }

                  var removeexpandedChildrenTask = Task.Factory.StartNew(() => RemoveChildrenExpanded(Proxy, entitiesAndChildren, new List<IBOPartition> { parentPartition }));
                  // This continuation only resets the dialog, on the UI scheduler. A failure in
                  // RemoveChildrenExpanded is not reported here.
                  removeexpandedChildrenTask.ContinueWith(y =>
                  {
                     waitingDlg.IsWaiting = false;
                     waitingDlg.WaitingMessages.Clear();
                  }, uiScheduler);
               });

               waitingDlg.Owner = this.Workspace.ActiveMonitor.Window;
               waitingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
               waitingDlg.ShowDialogIfNeeded();
            }
            return true;
         }
         return false;
      }

      /// <summary>
      /// The checks run in order and the first failure returns false: null parent, remapping of
      /// system configuration (false if the root partition is missing), null child, a shared or
      /// synchronised parent, the system partition as child or parent, an unsupported type,
      /// HasAccess, and finally Add rights on the child.
      /// </summary>
      public override bool SupportsAdd(IBOEntity parent, IBOEntity child)
      {
         if (parent == null)
         {
            return false;
         }

         // If parent is the system configuration entity, then the parent is the root partition.
         if (parent.EntityGuid == Guids.SystemConfiguration)
         {
            var entity = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
            if (entity == null)
            {
               return false;
            }
            parent = entity;
         }

         if (child == null)
         {
            return false;
         }

         if (parent.Shared)
         {
            return false;
         }

         if (child.EntityGuid == Guids.SystemPartition)
         {
            return false;
         }

         if (parent.Synchronised)
         {
            return false;
         }

         if (parent.EntityGuid == Guids.SystemPartition)
         {
            return false;
         }

         if (!SupportedTypes.Contains(child.Type))
         {
            return false;
         }

         if (!HasAccess(parent, child))
         {
            return false;
         }

         if (!this.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Add, child.EntityGuid))
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Neither parent nor child is checked for null before use. Delete rights on the child are
      /// required before the base rules are consulted with the possibly remapped parent.
      /// </summary>
      public override bool SupportsRemove(IBOEntity parent, IBOEntity child)
      {
         // If parent is the system configuration entity, then the parent is the root partition.
         if (parent.EntityGuid == Guids.SystemConfiguration)
         {
            var entity = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);

            if (entity == null)
            {
               return false;
            }
            parent = entity;
         }

         if (!this.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Delete, child.EntityGuid))
         {
            return false;
         }

         return base.SupportsRemove(parent, child);
      }

      /// <summary>
      /// Every child needs Modify rights on itself. A partition child also needs Modify rights on
      /// the parent partition, because a partition may be created inside another partition.
      /// </summary>
      protected override bool HasAccess(IBOEntity parent, IBOEntity child)
      {
         //center panel allows to create partition from a partition.
         if (child.Type == EntityType.Partition)
         {
            if (!Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Modify, parent.EntityGuid))
            {
               return false;
            }
         }

         if (!Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Modify, child.EntityGuid))
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Blocks copying of the system partition itself and of any entity that belongs to it. All
      /// other cases follow the base rules.
      /// </summary>
      public override bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
      {
         // System partition can't be copied.
         if (child.EntityGuid == Guids.SystemPartition
            || child.Partitions.Contains(Guids.SystemPartition))
         {
            return false;
         }

         return base.SupportsCopy(parent, child, specificParentPartition);
      }
   }
}
