/*
 * Turns a camera, sequence or access point entity into video tile contents, but only when a
 * specific feature is available. Build appends to the caller's list rather than returning one. A
 * camera becomes a single VideoContent built from the caller's fields, after those fields are
 * forced to point at that camera. A sequence contributes the contents of its own sequence group.
 * An access point yields one content per linked camera that the user may view.
 */
namespace Lantedor.Epsilon.ModuleVideo.Contents.SubContents
{
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Tiles.Contents.SubContentsBuilders;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// SubContentsBuilder which is specialized for cameras, sequences and access points.
    /// </summary>
    public sealed class CameraSubContentBuilder : SubContentsBuilderBase
    {
        /// <summary>
        /// Each entity-type test is a separate if, so an entity matching several interfaces would
        /// add content from each branch.
        /// </summary>
        public override void Build(IBOEntity source, FieldsCollection fields, ref List<ITileContent> contents)
        {
            // When the feature is unavailable nothing is added, and the caller's list and fields
            // stay untouched.
            if (!FeatureAvailabilityManager.Instance.IsAvailable(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" }))
                return;

            if (source is IBOCamera)
            {
                // Only view camera if allow video is permited.
                // We do not accept StreamViewing privilege as camera entity, because is really a privilege on the camera's stream entity.
                if (Workspace.Privileges.HasPrivilege(source.EntityGuid, Privilege.AllowVideo) ||
                    Workspace.Privileges.HasPrivilege(source.EntityGuid, Privilege.AllowPlaybackVideo))
                {
                    // Force camera as default source if not specified.
                    if (!fields.Contains(FieldKeys.CameraGuid))
                    {
                        // The shared fields collection is changed in place, so after this call the
                        // caller's fields always hold this camera's guid.
                        fields.Add(FieldKeys.CameraGuid, source.EntityGuid);
                    }
                    else if (fields.Contains(FieldKeys.CameraGuid) && fields.GetValueOrDefault<Guid>(FieldKeys.CameraGuid) != source.EntityGuid)
                    {
                        fields.SetValue(FieldKeys.CameraGuid, source.EntityGuid);
                    }

                    // Fields is passed whole, so any other keys the caller set, such as times or
                    // mode, carry into the video content.
                    contents.Add(new VideoContent(fields));
                }
            }

            if (source is IBOSequence)
            {
                if (Workspace.Privileges.HasPrivilege(source.EntityGuid, Privilege.AllowVideo) ||
                    Workspace.Privileges.HasPrivilege(source.EntityGuid, Privilege.AllowPlaybackVideo))
                {
                    // The group's children are added one by one, so the sequence's wrapping group
                    // itself is dropped.
                    var sequenceContent = SequenceContent.Build(Workspace, source.EntityGuid);
                    contents.AddRange(((ITileContentGroup)sequenceContent).Contents);
                }
            }

            if (source is IBOAccessPoint accessPoint)
            {
                foreach (Guid cameraGuid in accessPoint.Cameras)
                {
                    // Privileges are checked per linked camera, not on the access point. Cameras
                    // without either privilege are skipped silently.
                    if (Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowVideo) ||
                        Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowPlaybackVideo))
                    {
                        VideoContent videoContent = new VideoContent(cameraGuid);
                        videoContent.Initialize(Workspace);
                        contents.Add(videoContent);
                    }
                }
            }
        }
    }
}
