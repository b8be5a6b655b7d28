/*
 * Supplies a video preview view for tiles that show alarm content. IsSupported accepts only a
 * multiple-content group whose current state holds alarm content. That content must resolve to an
 * alarm with a preview source and a live or recorded preview default video mode. CreateView builds
 * the preview, initializes it with the workspace and keeps the most recently created view.
 */
using System;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    /// <summary>
    /// Defines the <see cref="TileVideoPreviewBuilder"/>
    /// </summary>
    public sealed class TileVideoPreviewBuilder : TileViewerBuilder
    {
        public override string Name => "Tile video preview";

        public override int Priority => 1000000;

        public override Guid UniqueId { get; } = new Guid("{CC16FFCD-EF37-4F16-895F-BBD10989437B}");

        private TileVideoPreview m_preview { get; set; }

        private ITileContentGroup tileContentGroup { get; set; }

        public override ITileViewerView CreateView()
        {
            var view = new TileVideoPreview();
            view.Initialize(Workspace);
            // Each call replaces the stored reference, so only the latest view is kept.
            m_preview = view;
            return view;
        }

        public override bool IsSupported(ITilePluginContext context)
        {
            if (context.ContentGroup != null && context.ContentGroup.IsMultipleContent && context.State != null)
            {
                var alarmContent = context.State.Content as IAlarmContent;
                if (alarmContent != null)
                {
                    // The alarm entity is looked up by the content's guid; if none is found, the
                    // tile is not supported.
                    var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarmContent.EntityGuid);
                    if (alarm == null)
                    {
                        return false;
                    }

                    if (alarm.TileVideoPreviewInfo.PreviewSource == PreviewSourceVideoMode.None)
                    {
                        return false;
                    }

                    // Only the live and recorded preview modes are accepted; any other mode falls
                    // through to false.
                    if (alarm.DefaultVideoMode == AlarmVideoMode.LivePreview || alarm.DefaultVideoMode == AlarmVideoMode.RecordedPreview)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
