using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows;
using Lantedor.Epsilon.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Utils;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Maps.MapObjects.Base;
using Lantedor.Platform.Maps.Utils;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Workspace;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Pages;
using IMonitor = Lantedor.Epsilon.Common.Interfaces.Workspace.IMonitor;

namespace Lantedor.Platform.Maps.Logic.SmartClick
{
    /// <summary>
    /// Class in charge of handling the smart clicks on a map.
    /// </summary>
    public static class SmartClickHandler
    {
        /// <summary>
        /// Handles the click interaction on a map.
        /// </summary>
        /// <param name="workspace">The workspace vehicle.</param>
        /// <param name="mapObjects">The map object of the map.</param>
        /// <param name="clickPosition">The position of the click on the map.</param>
        /// <param name="map">The current map.</param>
        /// <param name="mapEngine">The map engine of the map.</param>
        public static void OnSmartClick(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IEnumerable<IMapObjectView> mapObjects, SmartClickPosition clickPosition, IBOMap map, IMapEngine mapEngine)
        {
            // For security reasons, we should not send the request to the view of the camera if the user does not have the required privileges
            if (workspace?.Proxy != null && !workspace.Proxy.SecurityManager.IsPrivilegeGranted((Guid)Privilege.BasicPtzOperations))
            {
                // No camera is pointed when the user lacks the basic PTZ privilege.
                return;
            }
            if (mapObjects == null || clickPosition == null || map == null)
            {
                return;
            }

            // Checking map objects that have a camera's viewing angle and that are drawable
            List<ISmartClickCapable> cameraMapItems = mapObjects.OfType<ISmartClickCapable>().ToList();
            // This is evaluated once before the loop and can switch the active monitor or create a
            // monitoring task. That happens even if no camera ends up pointed.
            var isCameraViewOpenInTile = ShouldDisplayCamerasInTile(workspace);
            // Walls are collected once and reused for every camera. Only shapes with
            // BlockFieldOfView set count as obstacles.
            var blockingMapObjects = mapObjects.Select(x => x.MapObject).OfType<MOShape>().Where(x => x.BlockFieldOfView).ToList();
            foreach (ISmartClickCapable item in cameraMapItems)
            {
                var infos = item.GetSmartClickInformations();
                if (!infos.IsFieldOfViewAvailable)
                {
                    // Cameras without field-of-view information are never pointed.
                    continue;
                }
                // Check that the item that was clicked on is in range of the camera
                if (ItemIsInRange(infos, clickPosition, map, mapEngine))
                {
                    // Checking if the smart click was done in the item's FOV or if the item can rotate and keep the clicked item in its field of view.
                    if (infos.CanRotate || ClickIsWithinFOV(infos, clickPosition, map))
                    {
                        // Checking if there is an object that could block the ability to see the object from the camera
                        if (NoBlockingItemsBetweenItemAndClick(infos, clickPosition, blockingMapObjects))
                        {
                            // This is reached only when the camera is in range, either can rotate
                            // or already covers the spot, and no wall edge crosses the line to it.
                            item.OnSmartClick(clickPosition, isCameraViewOpenInTile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Verifies if there are any items which could be blocking the line between the camera and the smart clicked point
        /// </summary>
        /// <param name="infos">Information about the camera's viewing angle.</param>
        /// <param name="clickPosition">The logical position of the item that was clicked.</param>
        /// <param name="blockingItems">All the items that are currently blocking the FOV of the camera.</param>
        static bool NoBlockingItemsBetweenItemAndClick(SmartClickInformations infos, SmartClickPosition clickPosition, IEnumerable<MOShape> blockingItems)
        {
            // The longitude and latitude of the camera/item that had a camera view.
            Point itemCoord = new Point(infos.Longitude, infos.Latitude);
            Point clickedPoint = new Point(clickPosition.Longitude, clickPosition.Latitude);
            // The segment runs from the camera to the click, with X as longitude and Y as
            // latitude.
            Segment itemToClicked = new Segment(itemCoord, clickedPoint);
            foreach (var shape in blockingItems)
            {
                Point shapeCoord = new Point(shape.Latitude, shape.Longitude);
                for (int i = 0; i < shape.Points.Count; i++)
                {
                    // Getting the two points between which we have a line of the blocking segment.
                    Point point1 = shape.Points[i];
                    // The last vertex joins back to the first to close the outline. For example, 4
                    // points give edges 0-1, 1-2, 2-3 and 3-0. A shape with no points adds no
                    // edges.
                    Point point2 = i.Equals(shape.Points.Count - 1) ? shape.Points[0] : shape.Points[i + 1];
                    // Converting the logical points and creating another segment from unrotated coordinates
                    Coordinate l1 = new Coordinate(point1.Y, point1.X);
                    Point unRotatedP1 = new Point(l1.Latitude, l1.Longitude);
                    Coordinate l2 = new Coordinate(point2.Y, point2.X);
                    Point unRotatedP2 = new Point(l2.Latitude, l2.Longitude);
                    // Rotating the points before making another segment to avoid creating a segment while in an unrotated state
                    var rotatedP1  = GeoTools.GetRotatedPoint(unRotatedP1, shapeCoord, shape.Rotation);
                    var rotatedP2 = GeoTools.GetRotatedPoint(unRotatedP2, shapeCoord, shape.Rotation);
                    // The points were rotated as (latitude, longitude), so X and Y are swapped
                    // back to match the (longitude, latitude) order of itemToClicked.
                    Segment blockingWall = new Segment(new Point(rotatedP1.Y, rotatedP1.X), new Point(rotatedP2.Y, rotatedP2.X));
                    // Check if the blocking segment is blocking the line between the smart-clicked item and the camera
                    if (itemToClicked.Intersect(blockingWall))
                    {
                        // The first crossing edge is enough to reject the camera.
                        return false;
                    }
                }
            }

            // With no blocking shapes, the line of sight is always clear.
            return true;
        }

        /// <summary>
        /// Verifies that the clicked position is within the camera's FOV.
        /// </summary>
        /// <param name="infos">Information about the camera's viewing angle.</param>
        /// <param name="clickPosition">The position of the item that was clicked on.</param>
        /// <param name="map">the current map.</param>
        /// <returns><b>True</b> if click is within the center of the FOV; <b>false</b> otherwise.</returns>
        static bool ClickIsWithinFOV(SmartClickInformations infos, SmartClickPosition clickPosition, IBOMap map)
        {
            Point itemCoord;
            Point clickedPoint;
            double lalLonOffset = 0;
            double itemAngle = 0;
            Segment itemToClick;
            if (map.GeoLocalized)
            {
                itemCoord = GeoTools.GeographicToLogical(infos.Latitude, infos.Longitude);
                clickedPoint = GeoTools.GeographicToLogical(clickPosition.Latitude, clickPosition.Longitude);
                itemCoord.Y = -itemCoord.Y;
                // Both Y values are negated together; negating only one would change the segment's
                // direction.
                clickedPoint.Y = -clickedPoint.Y;
                // Geo-localized maps get no extra angular margin.
                lalLonOffset = 0;
                itemToClick = new Segment(itemCoord, clickedPoint);
            }
            else
            {
                // The longitude and latitude of the camera/item that has a camera view.
                // longitude and latitude are in the same axis because it is not a valid geo location
                itemCoord = new Point(infos.Longitude, infos.Latitude);
                // The longitude and latitude of the smart-click
                // longitude and latitude are in the same axis because it is not a valid geo location
                clickedPoint = new Point(clickPosition.Longitude, clickPosition.Latitude);
                // When dealing with non geo-localized maps, we will add a small offset to avoid clicking too close to the item
                lalLonOffset = infos.HFov / 7d;
                // On other maps the margin is HFov / 7. For example, HFov 70 gives a margin of 10,
                // so the accepted half-width is 45 degrees instead of 35.
                itemToClick = new Segment(itemCoord, clickedPoint);
            }
            // Calculate the angle between the coordinates of the camera and the smart-clicked position
            itemAngle = itemToClick.GetRotationFromVerticalAxis();
            // Calculate the difference of the segment created by where the item is looking at and the smart-clicked point
            var rotationDiff = (Math.Abs(infos.Angle - itemAngle + 180) % 360) - 180;
            // The bounds are inclusive. For example, a geo-localized camera with HFov 60 accepts a
            // rotationDiff from -30 to 30.
            return rotationDiff >= -(infos.HFov / 2 + lalLonOffset) && rotationDiff <= infos.HFov / 2 + lalLonOffset;
        }

        /// <summary>
        /// Verifies that the smart click is in range of the item
        /// </summary>
        /// <param name="infos">Information about the smart click capable item.</param>
        /// <param name="clickPosition">The position of the item that was clicked on.</param>
        /// <param name="map">the current map.</param>
        /// <param name="mapEngine">The current map parameters.</param>
        /// <returns><b>True</b> if the click is in the valid operational range of the camera; <b>false</b> otherwise.</returns>
        static bool ItemIsInRange(SmartClickInformations infos, SmartClickPosition clickPosition, IBOMap map, IMapEngine mapEngine)
        {
            // DetectionRadius is used as the maximum distance in meters.
            return ItemIsInRange(new Coordinate(infos.Latitude, infos.Longitude), new Coordinate(clickPosition.Latitude, clickPosition.Longitude), infos.DetectionRadius, map, mapEngine);
        }

        /// <summary>
        /// Determines if <see cref="coord2"/> is within <see cref="maxDistance"/> of <see cref="coord1"/>.
        /// Takes into account map scale adjustments for non geo-localized maps.
        /// </summary>
        /// <param name="coord1">First coordinate to test.</param>
        /// <param name="coord2">Second coordinate to test.</param>
        /// <param name="maxDistance">Maximum distance allowed, in meters, for the coordinates.</param>
        /// <param name="map">the current map.</param>
        /// <param name="mapEngine">The current map parameters.</param>
        /// <returns><b>True</b> if the coordinates are in range, <b>false</b> otherwise.</returns>
        static bool ItemIsInRange(Coordinate coord1, Coordinate coord2, double maxDistance, IBOMap map, IMapEngine mapEngine)
        {
            // A positive scale factor lets the map engine judge the range. A zero or negative one
            // falls back to the geographic distance in meters.
            if (map.ScaleFactor > 0)
            {
                return GeoTools.IsCoordinateInRange(coord1, coord2, maxDistance, mapEngine);
            }
            // A click exactly at the radius still counts as in range.
            return GeoTools.GetDistanceInMeters(coord1.Latitude, coord1.Longitude, coord2.Latitude, coord2.Longitude) <= maxDistance;
        }

        /// <summary>
        /// Checks whether the camera view task is open in the tile
        /// </summary>
        /// <param name="workspace">The workspace vehicle.</param>
        static bool ShouldDisplayCamerasInTile(IWorkspace workspace)
        {
            if (workspace != null)
            {
                if (workspace.IsMultipleMonitor)
                {
                    // Redirecting to another monitor is attempted only when the active page is a
                    // map page, or a mapping page in channel mode.
                    if (workspace.ActiveMonitor.ActivePage is IMappingPage mapPage && (mapPage.CanvasMode == CanvasMode.Channel || mapPage is IMapPage))
                    {
                        // First, look for another monitor
                        var monitors = workspace.Monitors.Where(monitor => monitor != workspace.ActiveMonitor).ToArray();
                        if (monitors.Any())
                        {
                            // Look for a monitor monitoring task
                            foreach (var monitor in monitors)
                            {
                                // Each other monitor is checked in order, and the first one
                                // already hosting a monitoring page becomes active with that page
                                // shown.
                                var monitoringPage = monitor.Pages.OfType<IMonitorPage>().FirstOrDefault();
                                if (monitoringPage != null)
                                {
                                    workspace.ActiveMonitor = monitor;
                                    workspace.ActiveMonitor.ActivePage = monitoringPage;

                                    return true;
                                }
                            }

                            // Look for a monitor
                            var secondaryMonitor = monitors.FirstOrDefault() as IMonitor;
                            // If the first other monitor is not an IMonitor, no task is created
                            // and the check falls through to the active page.
                            if (secondaryMonitor != null)
                            {
                                var pageService = workspace.Services.Get<IPageService>();
                                if (pageService != null)
                                {
                                    // When no other monitor has a monitoring page, a monitoring
                                    // task is created on the first other monitor and that monitor
                                    // becomes active.
                                    pageService.CreateTask(TaskGuids.Monitoring, secondaryMonitor.Id);
                                    workspace.ActiveMonitor = secondaryMonitor;

                                    return true;
                                }
                            }
                        }
                    }
                    // This is the fallback when no other monitor could take the video.
                    if (workspace.ActiveMonitor.ActivePage is IMonitorPage)
                    {
                        return true;
                    }
                }
                else
                {
                    // Single-monitor workspace.
                    var monitor = workspace.ActiveMonitor;
                    if (monitor != null)
                    {
                        // In the map task, video is not shown in a tile.
                        if (monitor.ActivePage is IMapPage)
                        {
                            // We are in map task
                            return false;
                        }
                        if (monitor.ActivePage is IMonitorPage)
                        {
                            // We are in monitoring task
                            if (workspace.ActiveMonitor.ActivePage is IMappingPage mapPage && mapPage.CanvasMode == CanvasMode.Channel)
                            {
                                return false;
                            }
                            // In the monitoring task, video is shown in a tile.
                            return true;
                        }
                    }
                }
            }
            // Not sure
            return false;
        }
    }
}
