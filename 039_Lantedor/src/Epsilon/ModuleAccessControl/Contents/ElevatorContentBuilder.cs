/*
 * Builds ElevatorContent for data whose AccessPointGroupGuid names an elevator. It gathers the
 * elevator's own cameras and then the cameras of each elevator-exit access point in logical order,
 * asks the tile builder service for the sub-contents of each camera, and merges them. Current is
 * set to the sub-content of the first camera attached to the clicked access point, whose id comes
 * from AccessPointGuid. Camera gathering depends on a feature check, and when the feature is
 * unavailable the content has no camera tiles.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    using Lantedor.Sentinel.SecurityDesk.Plugin.Toolkit.Compatibility;

    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;


    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Tiles.Contents.Extensions;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Workspace;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a content builder extension for the <see cref="ElevatorContent"/> class.
    /// </summary>
    public sealed class ElevatorContentBuilder : ContentBuilderExtensionBase
    {
        /// <inheritdoc />
        public override ContentTypes ContentTypes
        {
            get { return ContentTypes.Source; }
        }

        /// <inheritdoc />
        public override int Priority
        {
            get { return 28; }
        }

        /// <inheritdoc />
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            ElevatorContent elevatorContent = null;

            // Data that fails this check returns null.
            if (IsValidGuidField(data, nameof(ElevatorContent.AccessPointGroupGuid)))
            {
                var accessPointGuid = data.GetValueOrDefault<Guid>("AccessPointGuid");
                var sourceGuid = data.GetValueOrDefault<Guid>(nameof(ElevatorContent.AccessPointGroupGuid));
                // The group is looked up as an elevator, so a group of any other kind gives null
                // and no content.
                var accessPointGroup = Proxy.EntityManager.GetEntity<IBOElevator>(sourceGuid);

                if (accessPointGroup != null)
                {
                    elevatorContent = new ElevatorContent(data);
                    elevatorContent.Initialize(Workspace);

                    // Without the service, the content is returned with no camera sub-contents.
                    ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();

                    if (tileContentBuilderService != null)
                    {
                        // GetAllElevatorCameras builds its whole list before returning, so
                        // cameraToDisplay is already set when this loop starts.
                        foreach (var cameraGuid in GetAllElevatorCameras(accessPointGroup, accessPointGuid, out Guid cameraToDisplay))
                        {
                            var subContents = tileContentBuilderService.BuildSubContents(cameraGuid, new FieldsCollection());

                            if (subContents != null)
                            {
                                foreach (var subContent in subContents)
                                {
                                    elevatorContent.Merge(subContent);

                                    // Every sub-content of the matching camera is made Current in
                                    // turn, so the last one merged for it wins.
                                    if (cameraGuid == cameraToDisplay)
                                    {
                                        elevatorContent.Current = subContent;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns null when the data or the elevator lookup fails.
            return elevatorContent;
        }

        /// <summary>
        /// Get all cameras GUID of the cameras attached to an elevator
        /// </summary>
        /// <param name="elevator">The elevator entity.</param>
        /// <param name="currentAccessPoint">The access point clicked.</param>
        /// <param name="cameraToDisplay">The camera to display at first.</param>
        private IEnumerable<Guid> GetAllElevatorCameras(IBOElevator elevator, Guid currentAccessPoint, out Guid cameraToDisplay)
        {
            // This stays Guid.Empty when the clicked access point is not a floor exit or has no
            // attached cameras.
            cameraToDisplay = Guid.Empty;

            List<ICameraPtzCommand> cameraPtzCommands = new List<ICameraPtzCommand>();



            if (elevator != null && Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable("5fda8299-48d2-413b-98da-f93c07964ddb"))
            {
                // The elevator's own cameras come first in the list, ahead of the floor cameras.
                foreach (var camera in elevator.Cameras)
                {
                    cameraPtzCommands.Add(new Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.CameraPTZCommand(camera));
                }


                //- Some access point are not elevator floor exit, so we must skip them to get all the cameras
                List<IBOAccessPoint> floorPointlist = new List<IBOAccessPoint>();

                foreach (var accessPointId in elevator.Children)
                {
                    IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointId);

                    // Only elevator-exit access points are kept, and children that fail the lookup
                    // are skipped.
                    if (accessPoint != null && accessPoint.AccessPointType == AccessPointType.ElevatorExit)
                    {
                        floorPointlist.Add(accessPoint);
                    }
                }

                // Sort floorPointlist by logical order
                floorPointlist.Sort(Compare);

                foreach (IBOAccessPoint accessPoint in floorPointlist)
                {
                    var attachedCameras = accessPoint.AttachedCameras;
                    cameraPtzCommands.AddRange(attachedCameras);

                    // Only the first attached camera of the clicked floor is chosen for display.
                    if (accessPoint.EntityGuid == currentAccessPoint && attachedCameras.Count > 0)
                    {
                        cameraToDisplay = attachedCameras[0].Camera;
                    }
                }
            }

            // The result is projected to camera GUIDs in the same order, and duplicates are not
            // removed.
            return cameraPtzCommands.ConvertAll(value => value.Camera);
        }

        /// <summary>
        /// Custom comparer for the Floor sort
        /// </summary>
        int Compare(IBOAccessPoint floor1, IBOAccessPoint floor2)
        {
            // Sorts floors by ascending LogicalOrder. List.Sort is not stable, so floors with
            // equal orders may come out in any order.
            return floor1.LogicalOrder.CompareTo(floor2.LogicalOrder);
        }
    }
}
