/*
 * Builds the timeline sources for one camera and user. Each call returns a new list holding a
 * bookmark source, fed from the datastore proxy with the user and camera ids, followed by a
 * sequence source fed from the media player.
 */
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;
using System.Collections.Generic;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    internal class TimelineSourceFactory : ITimelineSourceFactory
    {
        private readonly Guid m_cameraGuid;
        private readonly Guid m_userGuid;
        private readonly IDatastoreProxy m_proxy;
        private readonly MediaPlayerProxy m_player;
        public TimelineSourceFactory(MediaPlayerProxy player, IDatastoreProxy proxy, Guid userGuid, Guid cameraGuid)
        {
            m_player = player;
            m_proxy = proxy;
            m_userGuid = userGuid;
            m_cameraGuid = cameraGuid;
        }

        /// <summary>
        /// Nothing is cached, so two calls produce independent source instances.
        /// </summary>
        public List<ITimelineSource> CreateTimelineSources()
        {
            return new List<ITimelineSource>()
            {
                new BookmarkTimelineSource(m_proxy, m_userGuid, m_cameraGuid),
                new SequenceTimelineSource(m_player),
            };
        }
    }
}
