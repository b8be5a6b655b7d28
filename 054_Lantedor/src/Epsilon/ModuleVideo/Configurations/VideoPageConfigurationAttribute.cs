/*
 * Declares which server roles, entity types and unit subtypes the video configuration page applies
 * to, and which subtasks it offers. The constructor fills the lists that the base attribute reads.
 * Supports first rejects federated entities, 360 subtypes, and ghost or wearable cameras, then
 * defers everything else to the base check.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
   using System;
   using System.Collections.Generic;
   using Lantedor.RoleManagement;
   using Lantedor.Sentinel.Common.Config.Define;
   using Lantedor.Synergis.Common.Enumerations;
   using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
   using Lantedor.Synergis.Common.Interfaces.Pages;
   using Lantedor.Synergis.Common.Interfaces.Tasks;

   /// <summary>
   /// Video page configuration attribute.
   /// </summary>
   public sealed class VideoPageConfigurationAttribute : ConfigurationPageAttribute
   {
      public VideoPageConfigurationAttribute()
      {
         // Seven role types are registered, among them archiver and failover variants.
         SupportedRoleTypes.Add(ExternalSystemType.SharedRecorderArchiver);
         SupportedRoleTypes.Add(ExternalSystemType.MediaOptimizerFailover);
         SupportedRoleTypes.Add(ExternalSystemType.SharedGatewayArchiver);
         SupportedRoleTypes.Add(ExternalSystemType.SharedGatewayArchiverFailover);
         SupportedRoleTypes.Add(ExternalSystemType.IpCamerasManagerFailover);
         SupportedRoleTypes.Add(ExternalSystemType.Archiver);
         SupportedRoleTypes.Add(ExternalSystemType.SharedRecorderArchiverFailover);

         // These three entity types are registered with no subtypes listed, unlike Unit below,
         // which gets an explicit subtype list.
         SupportedEntityTypes.Add(EntityType.Camera, []);
         SupportedEntityTypes.Add(EntityType.ExternalCamera, []);
         SupportedEntityTypes.Add(EntityType.ExternalDevice, []);

         // Collects every CameraType value as a byte except four excluded kinds. For example, an
         // enum with six members yields a four-entry array.
         var cameraTypes = new List<byte>();
         foreach (var cameraType in Enum.GetValues(typeof(CameraType)))
         {
            var item = (byte)(CameraType)cameraType;
            switch (item)
            {
               // Listed values hit continue, which skips to the next enum value and leaves them
               // out of the list.
               case (byte)CameraType.Collaboration:
               case (byte)CameraType.Application:
               case (byte)CameraType.Special360:
               case (byte)CameraType.Bodycam:
                  continue;
               default:
                  cameraTypes.Add(item);
                  break;
            }
         }

         SupportedEntityTypes.Add(EntityType.Unit, cameraTypes.ToArray());

         SubTasks.Add(SubTask.PrimaryExtension);
         // The role check runs when the attribute is constructed, so Preview depends on the roles
         // present at that moment.
         if (RolesProvider.Roles.Contains(RoleGuids.UnitAssistant))
         {
            SubTasks.Add(SubTask.Preview);
         }
      }

      /// <summary>
      /// Checks if the entity is supported by the page.
      /// </summary>
      /// <param name="entity">Entity to check.</param>
      /// <param name="isExplicitSupport"><c>true</c> if the check is being performed to ensure the given entity is being supported;
      /// <c>false</c> if it's being performed using an entity type.</param>
      /// <returns><c>true</c> if entity is supported, <c>false</c> otherwise.</returns>
      public override bool Supports(IBOEntity entity, bool isExplicitSupport)
      {
         // A null entity skips these exclusions and goes straight to the base check.
         if (entity != null)
         {
            // The 360 subtype is rejected for any entity type here, not only for Unit, whose list
            // already omits it.
            if (entity.IsFederated || entity.SubType == (int)CameraType.Special360)
            {
               return false;
            }

            // Ghost or wearable cameras are refused even though Camera is a supported entity type.
            if (entity is IBOCamera camera && (camera.IsGhostCamera || camera.IsWearableCamera))
            {
               return false;
            }
         }

         // Entities that pass the exclusions are judged against the registered role, entity and
         // subtype lists by the base attribute.
         return base.Supports(entity, isExplicitSupport);
      }
   }
}
