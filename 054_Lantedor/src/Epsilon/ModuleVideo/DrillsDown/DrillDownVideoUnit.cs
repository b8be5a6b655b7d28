/*
 * Drill-down for video unit entities that registers two categories built from the unit's device
 * ids. One category lists the devices that do not resolve as video encoder devices. The other
 * lists the cameras linked to the devices that do. Each populate method inserts its ids under the
 * category node passed as a boxed Guid.
 */
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.DrillsDown;

using Lantedor.Epsilon.ModuleVideo.Resources.Resources;




namespace Lantedor.Epsilon.ModuleVideo.DrillsDown
{
    /// <summary>
    /// This class defines a specialized drill-down for Video Unit
    /// </summary>
    [EntityDrillDown(EntityType.VideoUnit)]
    public sealed class DrillDownVideoUnit : DrillDownBase
    {
        /// <summary>
        /// Registering custom nodes.
        /// </summary>
        protected override void RegisterCustomCategoryNodes()
        {
            RegisterCategory(TLanguage.GetString(663), SmallImage.Image_BlackHierarchy, PopulateDevice);
            RegisterCategory(TLanguage.GetString(1452), EntityType.AreaView, PopulateCameras);
        }

        /// <summary>
        /// Populate the cameras.
        /// </summary>
        /// <param name="categoryId">Category type id in a list.</param>
        private void PopulateCameras(object categoryId)
        {
            // For an entity that is not an IBOVideoUnit, nothing is inserted.
            IBOVideoUnit unit = CurrentEntity as IBOVideoUnit;
            if (unit != null)
            {
                List<Guid> lCamera = new List<Guid>();
                foreach (Guid guid in unit.Devices)
                {
                    IBOVideoEncoderDevice encoder = Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(guid);
                    // Encoders with Guid.Empty as CameraId are skipped; duplicate camera ids are
                    // not removed.
                    if (encoder != null && encoder.CameraId != Guid.Empty)
                        lCamera.Add(encoder.CameraId);
                }
                InsertInTree(lCamera, (Guid)categoryId);
            }
        }

        private void PopulateDevice(object o)
        {
            List<Guid> device = new List<Guid>();
            IBOVideoUnit unit = CurrentEntity as IBOVideoUnit;
            if (unit != null)
            {
                foreach (Guid guid in unit.Devices)
                {
                    // Only ids that do not resolve as an encoder device are listed here, so each
                    // id goes to at most one of the two categories.
                    if (Proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(guid) == null)
                        device.Add(guid);
                }
            }
            // Called even when the list is empty, including when the entity is not a video unit.
            InsertInTree(device, (Guid)o);
        }
    }
}
