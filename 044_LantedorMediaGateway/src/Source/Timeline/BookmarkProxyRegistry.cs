/*
 * Keeps the datastore proxy's application filter subscribed to bookmark events and to the cameras
 * currently in use. The constructor adds the bookmark active and deleted event types to the
 * filter, and Dispose removes them again. RegisterEntity and UnregisterEntity keep a per-camera
 * reference count under a lock, so a camera enters the entity filter only on its first
 * registration and leaves it only when its last registration is released. Each filter change gets
 * the current filter from the entity manager, edits it and passes it back.
 */
using Lantedor.Collections;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;
using System.Collections.Generic;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    /// <summary>
    /// Register to receive bookmarks from the datastore.
    /// </summary>
    internal class BookmarkProxyRegistry : IDisposable
    {
        private readonly IDatastoreProxy m_proxy;
        private readonly object m_syncRoot = new object();
        /// <summary>
        /// Outstanding registrations per camera; an entry exists only while its count is at least
        /// one, and its presence is what marks the camera as subscribed.
        /// </summary>
        private readonly Dictionary<Guid, int> m_entityRefCount = new Dictionary<Guid, int>();

        public BookmarkProxyRegistry(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
            // Adding events to filters
            AppFilter filter = m_proxy.EntityManager.GetFilter();
            filter.InternalEventFilter.Add(EventType.BookmarkActive); // Allow bookmark created or modified event
            filter.InternalEventFilter.Add(EventType.BookmarkDeleted); // Allow bookmark deleted event
            m_proxy.EntityManager.SetFilter(filter);
        }

        public void Dispose()
        {
            AppFilter filter = m_proxy.EntityManager.GetFilter();
            filter.InternalEventFilter.Remove(EventType.BookmarkActive);
            filter.InternalEventFilter.Remove(EventType.BookmarkDeleted);
            m_proxy.EntityManager.SetFilter(filter);
        }

        public void RegisterEntity(Guid camera)
        {
            lock (m_syncRoot)
            {
                if (m_entityRefCount.ContainsKey(camera))
                {
                    m_entityRefCount[camera]++;
                }
                else
                {
                    m_entityRefCount[camera] = 1;
                    SubscribeAppFilter(camera);
                }
            }
        }

        public void UnregisterEntity(Guid camera)
        {
            lock (m_syncRoot)
            {
                // Unregistering a camera that was never registered, or was already fully released,
                // does nothing.
                if (!m_entityRefCount.TryGetValue(camera, out _))
                {
                    return;
                }

                // Example: two registrations give a count of 2; the first unregister leaves 1 and
                // keeps the subscription, and the second reaches 0, removes the entry and
                // unsubscribes.
                var count = --m_entityRefCount[camera];
                if (count <= 0)
                {
                    m_entityRefCount.Remove(camera);
                    UnsubscribeAppFilter(camera);
                }
            }
        }

        private void SubscribeAppFilter(Guid camera)
        {
            // Add entity to receive bookmarks
            AppFilter filter = m_proxy.EntityManager.GetFilter();
            // The camera is added with ValidFlags.ImVC, and the result goes through AddFilter,
            // whereas every other filter change in this class uses SetFilter.
            filter.InternalEntityFilter.Add(camera, ValidFlags.ImVC);
            m_proxy.EntityManager.AddFilter(filter);
        }

        private void UnsubscribeAppFilter(Guid camera)
        {
            // Remove entity to receive bookmarks
            AppFilter filter = m_proxy.EntityManager.GetFilter();
            filter.InternalEntityFilter.Remove(camera);
            m_proxy.EntityManager.SetFilter(filter);
        }
    }
}
