/*
 * Builds door tile content from a fields collection and tells the entity manager which door,
 * access point and camera data to prefetch. FillPrefetchQuery is called once per query id: 0 asks
 * for the door itself, 1 for its child access points, and 2 for the cameras of those children
 * whose parent type is a door. Build finds the door guid in the fields and creates either plain
 * DoorContent or event content with merged cardholder sub-contents. It then merges the camera
 * child contents produced by AddAccessPointGroupChilds. That helper runs the access point and
 * camera queries itself before building the camera sub-contents.
 */
using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Module.Contents;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Content Builder for the Door Tile Content
    /// </summary>
    public sealed class DoorContentBuilder : ContentBuilderExtensionBase
    {
        #region Properties

        /// <summary>
        /// Gets the content types handled by this builder.
        /// </summary>
        public override ContentTypes ContentTypes
        {
            get
            {
                return ContentTypes.TileContent;
            }
        }

        /// <summary>
        /// Gets the priority that needs to be respected when this Content Builder will be used to build contents.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 9;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the prefetch query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="queryId">The query id.</param>
        public override void FillPrefetchQuery(IEntityQuery query, Guid entity, int queryId)
        {
            // The cast yields null for any other kind of query. That case, an empty guid or a
            // missing proxy all leave the query untouched.
            var entityQuery = query as EntityGuidQuery;
            if (entity == Guid.Empty || Proxy == null || entityQuery == null)
                return;

            // When GetEntity returns null, no query id adds anything.
            var door = Proxy.EntityManager.GetEntity<IBODoor>(entity);

            if (door != null)
            {
                // Query ids other than 0, 1 and 2 add nothing.
                switch (queryId)
                {
                    case 0: //Add the remaining entity to query (we already have the guid).
                        entityQuery.AddQuery(entity, EntityType.Door,
                            ValidFlags.DivisionMember | ValidFlags.AccessControlMembership);
                        break;
                    case 1: //Get the access points.
                        FillAccessPointsPrefetchQuery(entityQuery, door);
                        break;
                    case 2: // Get the cameras
                        // GetCameraAccessPoints skips children that GetEntity cannot return, so
                        // only resolved access points contribute cameras to this query.
                        List<IBOAccessPoint> cameraAccessPoints = GetCameraAccessPoints(door);
                        FillCamerasPrefetchQuery(entityQuery, cameraAccessPoints);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the ITileContentGroup using the supplied data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        /// ITileContentGroup.
        /// </returns>
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            // A null collection yields no content.
            if (data == null)
            {
                return null;
            }

            AccessPointGroupContent doorContent = null;
            var entity = Guid.Empty;
            try
            {
                // SourceEntityGuid takes precedence. The entity stays Guid.Empty when
                // IsValidGuidField rejects that field.
                if (IsValidGuidField(data, "SourceEntityGuid"))
                {
                    entity = data.GetValueOrDefault<Guid>("SourceEntityGuid");
                }

                // The AccessPointGroupGuid fallback applies only when the collection holds exactly
                // one field. A larger collection without a usable SourceEntityGuid therefore looks
                // up Guid.Empty.
                if (entity == Guid.Empty && data != null && data.Count == 1)
                {
                    //This is the way the workspace will build the content anchored in a map (PreinitializedContentEntity).
                    if (IsValidGuidField(data, "AccessPointGroupGuid"))
                    {
                        entity = data.GetValueOrDefault<Guid>("AccessPointGroupGuid");
                    }
                }

                // Proxy is not null-checked here. A NullReferenceException from this or any later
                // step is caught below and makes the result null.
                IBODoor boDoor = Proxy.EntityManager.GetEntity<IBODoor>(entity);

                if (boDoor != null && data != null)
                {
                    IEnumerable<ITileContent> contents;

                    // EventType.None selects static door content, and any other value builds event
                    // content.
                    if (data.GetValueOrDefault<EventType>("EventType") == EventType.None)
                    {
                        doorContent = new DoorContent(data);
                        doorContent.Initialize(Workspace);
                    }
                    else
                    {
                        DateTime time = data.GetValueOrDefault<DateTime>("EventTimestamp");
                        EventType type = data.GetValueOrDefault<EventType>("EventType");
                        DoorContentEvent doorEventContent;
                        // Access events get the custom event subclass and, further down, the
                        // door's name as EntityName.
                        if (type == EventType.AccessEvent)
                            doorEventContent = new DoorContentCustomEvent(entity, data);
                        else
                            doorEventContent = new DoorContentEvent(entity, data);
                        doorEventContent.Initialize(Workspace);

                        // A timestamp equal to DateTime.MinValue, such as one read from a missing
                        // field, is replaced with the current local time.
                        doorEventContent.Time = time == DateTime.MinValue ? DateTime.Now : time;
                        doorEventContent.Source = entity;
                        doorEventContent.Type = type;
                        doorEventContent.Fields = data;

                        if (type == EventType.AccessEvent)
                        {
                            doorEventContent.EntityName = boDoor.Name;
                        }

                        //Find the right sub-content
                        if (IsValidGuidField(data, "CardholderGuid"))
                        {
                            // Cardholder sub-contents are built from the same fields. Each one is
                            // merged into the event content, and the first becomes Current.
                            var cardholder = data.GetValueOrDefault<Guid>("CardholderGuid");
                            ITileContentBuilderService builderService = Workspace.Services.Get<ITileContentBuilderService>();

                            if (builderService != null)
                            {
                                // Holds only the first sub-content returned. If the service
                                // returns null or nothing, Current is left as Initialize set it.
                                ITileContent combinedContent = null;
                                var contentsToAdd = builderService.BuildSubContents(cardholder, data);
                                if (contentsToAdd != null)
                                {
                                    foreach (var tileContent in contentsToAdd)
                                    {
                                        doorEventContent.Merge(tileContent);

                                        if (combinedContent == null)
                                        {
                                            combinedContent = tileContent;
                                        }
                                    }
                                }

                                if (combinedContent != null)
                                {
                                    doorEventContent.Current = combinedContent;
                                }
                            }
                        }

                        doorContent = doorEventContent;
                    }

                    // Camera child contents are merged into whichever content was built, static or
                    // event.
                    contents = AddAccessPointGroupChilds(doorContent, boDoor);
                    if (contents != null)
                    {
                        foreach (var childContent in contents)
                        {
                            doorContent.Merge(childContent);
                        }
                    }
                }
            }
            catch (NullReferenceException)
            {
                // Any null dereference during the build discards the partial content, so the
                // method returns null instead of throwing.
                doorContent = null;
            }

            return doorContent;
        }

        /// <summary>
        /// Adds the Access Point Group's child to the builded content and returns a list of TileContents.
        /// </summary>
        /// <param name="accesPointGroupContent">Content of the access point group.</param>
        /// <param name="accessPointGroup">The access point group.</param>
        /// <returns>List of ITileContent.</returns>
        private IEnumerable<ITileContent> AddAccessPointGroupChilds(AccessPointGroupContent accesPointGroupContent, IBOAccessPointGroup accessPointGroup)
        {
            // The method never returns null. A null group yields an empty list.
            var contents = new List<ITileContent>();

            if (accessPointGroup == null)
            {
                return contents;
            }

            // Get the access points
            EntityGuidQuery entityGuidQuery = new EntityGuidQuery();
            FillAccessPointsPrefetchQuery(entityGuidQuery, accessPointGroup);

            // The access point query runs only when the group has children. A group without any
            // children skips executing it.
            if (entityGuidQuery.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
            }

            // These are collected before the feature check but are used only when the feature is
            // available.
            List<IBOAccessPoint> cameraAccessPoints = GetCameraAccessPoints(accessPointGroup);
            
            // Camera queries and camera sub-contents are produced only when the feature manager
            // reports this feature id as available. Otherwise the returned list stays empty.
            if(FeatureAvailabilityManager.Instance.IsAvailable(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" }))
            {
                // Get only the cameras linked to the above access points.
                entityGuidQuery = new EntityGuidQuery();
                FillCamerasPrefetchQuery(entityGuidQuery, cameraAccessPoints);
                Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

                ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                if (tileContentBuilderService != null)
                {
                    foreach (IBOAccessPoint accessPoint in cameraAccessPoints)
                    {
                        // The list is passed by ref so AddCameras can append to it. The list
                        // object itself is never replaced.
                        AddCameras(tileContentBuilderService, accesPointGroupContent, accessPoint, ref contents);
                    }
                }
            }

            return contents;
        }

        /// <summary>
        /// Builds one set of sub-contents for each camera of an entry-side or exit-side BioReader
        /// access point, passing the access point and camera guids as fields. The firstContent
        /// output is not used. For example, a BioReader with two cameras triggers two
        /// BuildSubContents calls and appends both results.
        /// </summary>
        private void AddCameras(ITileContentBuilderService tileContentBuilderService, AccessPointGroupContent accesPointGroupContent, IBOAccessPoint accessPoint, ref List<ITileContent> contents)
        {
            if (accessPoint.AccessPointSide == AccessPointSide.EntrySide || accessPoint.AccessPointSide == AccessPointSide.ExitSide)
            {
                if (accessPoint.AccessPointType == AccessPointType.BioReader)
                {
                    foreach (var cameraGuid in accessPoint.Cameras)
                    {
                        var fields = new FieldsCollection();
                        fields.Add("AccessPointGuid", accessPoint.EntityGuid);
                        fields.Add("CameraGuid", cameraGuid);

                        ITileContent firstContent;
                        var cameraContents = tileContentBuilderService.BuildSubContents(cameraGuid, accesPointGroupContent, fields, out firstContent);
                        if (cameraContents != null)
                        {
                            contents.AddRange(cameraContents);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the access points prefetch query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="accessPointGroup">The access point group.</param>
        private void FillAccessPointsPrefetchQuery(EntityGuidQuery query, IBOAccessPointGroup accessPointGroup)
        {
            // Add Access Point guids
            foreach (var guid in accessPointGroup.Children)
            {
                // Every child of the group is requested as an access point with this set of flags,
                // without checking its actual type.
                query.AddQuery(guid, EntityType.AccessPoint, ValidFlags.NetworkID | ValidFlags.AccessControlMembership |
                    ValidFlags.Schedules | ValidFlags.Events | ValidFlags.Custom6 | ValidFlags.Priority);
            }
        }

        /// <summary>
        /// Fill camera prefetch query
        /// </summary>
        /// <param name="query"></param>
        /// <param name="cameraAccessPoints"></param>
        private void FillCamerasPrefetchQuery(EntityGuidQuery query, List<IBOAccessPoint> cameraAccessPoints)
        {
            foreach (var accessPoint in cameraAccessPoints)
            {
                // Only BioReader access points contribute cameras, with one query per camera guid.
                // Unlike AddCameras, the access point side is not checked here.
                if (accessPoint.AccessPointType == AccessPointType.BioReader)
                {
                    foreach (var cameraGuid in accessPoint.Cameras)
                    {
                        // Only add cameras
                        query.AddQuery(cameraGuid, EntityType.Camera, ValidFlags.NetworkID | ValidFlags.Timestamp | ValidFlags.Description);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the group's children that resolve to access point entities whose
        /// ParentAccessPointType is Door, skipping unresolved children and other entity types. For
        /// example, with three children where one is unresolved and one has another parent type,
        /// the list holds one entry.
        /// </summary>
        private List<IBOAccessPoint> GetCameraAccessPoints(IBOAccessPointGroup accessPointGroup)
        {
            List<IBOAccessPoint> cameraAccessPoints = new List<IBOAccessPoint>();
            if (accessPointGroup != null)
            {
                // Add Access Point guids
                foreach (var guid in accessPointGroup.Children)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entity != null)
                    {
                        // The Type check comes before the cast, so an entity reporting AccessPoint
                        // that does not implement IBOAccessPoint is still dropped.
                        if (entity.Type == EntityType.AccessPoint)
                        {
                            var accessPoint = entity as IBOAccessPoint;
                            if (accessPoint != null)
                            {
                                if (accessPoint.ParentAccessPointType == EntityType.Door)
                                {
                                    cameraAccessPoints.Add(accessPoint);
                                }
                            }
                        }
                    }
                }
            }
            return cameraAccessPoints;
        }

        #endregion
    }
}
