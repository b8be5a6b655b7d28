/*
 * Relates entities to the system configuration entity through the parent's HierarchicalChildren
 * list instead of the partition child list, and never allows copying. Add and remove report
 * success without changing anything for types outside HierarchichalEntityTypes. Otherwise they
 * return true only when the list actually changed. SupportsAdd narrows the base answer for the
 * system partition and for synchronised areas.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Define = Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
   public class SystemConfigurationHierarchicalRelation : EntityRelation
   {
      public SystemConfigurationHierarchicalRelation(IWorkspace workspace)
         : base(workspace)
      {
         SupportedTypes.Add(EntityType.ScheduleGroup);
         SupportedTypes.Add(EntityType.Area);
         SupportedTypes.Add(EntityType.DynamicAction);
         SupportedTypes.Add(EntityType.Server);
         SupportedTypes.Add(EntityType.Iso);
         SupportedTypes.Add(EntityType.Peer);
         SupportedTypes.Add(EntityType.Trace);
         SupportedTypes.Add(EntityType.Threshold);
         SupportedTypes.Add(EntityType.Stopstack);
         SupportedTypes.Add(EntityType.Partition);
         SupportedTypes.Add(EntityType.Macro);
         SupportedTypes.Add(EntityType.Dispatcher);
         SupportedTypes.Add(EntityType.Image);
         SupportedTypes.Add(EntityType.Plan);
         SupportedTypes.Add(EntityType.Video);
         SupportedTypes.Add(EntityType.Web);
         SupportedTypes.Add(EntityType.Hotlist);
         SupportedTypes.Add(EntityType.IntrusionPanel);
         SupportedTypes.Add(EntityType.Elevator);
      }

      /// <summary>
      /// Returns false for a null argument or when the child is already a hierarchical child, so
      /// adding it twice reports failure the second time.
      /// </summary>
      public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
      {
         if (parent == null || child == null)
         {
            return false;
         }

         if (!Define.GlobalTypes.HierarchichalEntityTypes.Contains(child.Type))
         {
            return true;
         }

         if (!parent.HierarchicalChildren.Contains(child.EntityGuid))
         {
            parent.AddHierarchicalChildren(child.EntityGuid);
            return true;
         }

         return false;
      }

      /// <summary>
      /// Returns false when the child is not among the parent's hierarchical children. Example: a
      /// second removal of the same area returns false.
      /// </summary>
      public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
      {
         if (parent == null || child == null)
         {
            return false;
         }

         if (!Define.GlobalTypes.HierarchichalEntityTypes.Contains(child.Type))
         {
            return true;
         }

         if (parent.HierarchicalChildren.Contains(child.EntityGuid))
         {
            parent.RemoveHierarchicalChildren(child.EntityGuid);
            return true;
         }

         return false;
      }

      /// <summary>
      /// This only narrows the base result. A synchronised area is accepted only when it is a
      /// federated directory, so a synchronised plain area returns false.
      /// </summary>
      public override bool SupportsAdd(IBOEntity parent, IBOEntity child)
      {
         bool supportsAdd = base.SupportsAdd(parent, child);
         if (supportsAdd)
         {
            if (child == null || child.EntityGuid == Guids.SystemPartition)
            {
               return false;
            }

            if (child.Type == EntityType.Area && child.Synchronised)
            {
               var area = (IBOArea)child;
               if (area.IsFederatedDirectory)
               {
                  return true;
               }
               return false;

            }
         }
         return supportsAdd; // Already checked.
      }

      /// <summary>
      /// Copying under system configuration is refused for every parent and child.
      /// </summary>
      public override bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
      {
         return false;
      }
   }
}
