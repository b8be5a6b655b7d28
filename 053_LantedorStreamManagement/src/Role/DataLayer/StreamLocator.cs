/*
 * StreamLocator describes a stream location as an id, a list of endpoints with the first treated
 * as the main one, playback and security settings, and a version. StreamLocatorDataAccess keeps
 * locators in memory in a dictionary keyed by Id, replacing any entry with the same Id on Add or
 * Update. GetAll hands out a copy of that dictionary, and Dispose empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    public class StreamLocator
    {
        #region Constructors
        public StreamLocator()
        {
            AllEndPoints = new List<EndPoint>();
            EnablePlayback = true;
        }

        #endregion

        #region Properties

        public Guid Id { get; set; }

        public List<EndPoint> AllEndPoints { get; set; }

        public EndPoint MainEndPoint
        {
            // First() throws when the list is empty, and the constructor starts it empty, so
            // endpoints must be added before this is read.
            get { return AllEndPoints.First(); }
        }

        public bool EnablePlayback { get; set; }

        public IEnumerable<EndPoint> OtherEndPoints
        {
            // Empty when there is only one endpoint.
            get { return AllEndPoints.Skip(1); }
        }

        public string UserInfo { get; set; }
        public string Certificate { get; set; }

        public bool SecureCommunication { get; set; }

        /// <summary>
        /// Starting with 5.4, if this field is not defined (i.e. null), then this is a pre-5.4 Media Router that has no such value.
        /// </summary>
        public Version Version { get; set; } = FeatureVersions.Current;
        #endregion
    }
    

    public class StreamLocatorDataAccess : IDisposable
    {
        #region Members

        readonly Dictionary<Guid, StreamLocator> m_streamLocators;

        #endregion

        #region Constructors

        public StreamLocatorDataAccess()
        {
            m_streamLocators = new Dictionary<Guid, StreamLocator>(FairGuidComparer.Default);
        }

        #endregion

        #region IDisposable
        public void Dispose()
        {
            m_streamLocators.Clear();
        }
        #endregion

        #region IStreamLocatorDataAccess Members

        public void Add(StreamLocator streamLocator)
        {
            // Add and Update behave the same: an existing entry with this Id is replaced rather
            // than rejected.
            m_streamLocators[streamLocator.Id] = streamLocator;
        }

        public StreamLocator Get(Guid streamLocatorId)
        {
            StreamLocator streamLocator;
            return m_streamLocators.TryGetValue(streamLocatorId, out streamLocator) ? streamLocator : null;
        }

        public Dictionary<Guid, StreamLocator> GetAll()
        {
            // A new dictionary, so callers can iterate it while the registry changes; the
            // StreamLocator objects inside are still the ones stored here.
            return new Dictionary<Guid, StreamLocator>(m_streamLocators, FairGuidComparer.Default);
        }

        public void Remove(StreamLocator streamLocator)
        {
            // Removes by Id only, so any locator object with the same Id removes the entry; an
            // unknown Id does nothing.
            m_streamLocators.Remove(streamLocator.Id);
        }

        public void Update(StreamLocator streamLocator)
        {
            m_streamLocators[streamLocator.Id] = streamLocator;
        }

        #endregion
    }
}
