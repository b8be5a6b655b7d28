using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Contains a thread safe list of StreamOwners
    /// </summary>
    public class StreamOwnerList : IEnumerable<StreamOwnerInfo>
    {
        #region fields

        /// <summary>
        /// Replaced rather than changed in AddStreamOwners and RemoveStreamOwners, so access is
        /// guarded by m_lock. The first entry is the master owner.
        /// </summary>
        private List<StreamOwnerInfo> m_streamOwners;

        /// <summary>
        /// Guards every replacement of m_streamOwners.
        /// </summary>
        private readonly object m_lock = new object();

        #endregion fields

        #region constructor

        /// <summary>
        /// Default Constructor of StreamOwnerList
        /// </summary>
        public StreamOwnerList()
        {
            m_streamOwners = new List<StreamOwnerInfo>();
        }

        #endregion constructor

        #region methods

        /// <summary>
        /// A new StreamOwner can be pursistent for a source declared by another owner
        /// </summary>
        /// <param name="newStreamOwner">the new stream owner</param>
        /// <param name="priorizeNewSources">is new source priority</param>
        public void AddStreamOwner(StreamOwnerInfo newStreamOwner, bool priorizeNewSources = true)
        {
            // Wraps the single owner so it follows the same merge and ordering rules as a range.
            AddStreamOwners(new List<StreamOwnerInfo> { newStreamOwner }, priorizeNewSources);
        }

        /// <summary>
        /// A range of stream owners can be pursistent for a single source
        /// </summary>
        /// <param name="newStreamOwners">the stream owners to add</param>
        /// <param name="priorizeNewSources">are new data sources priority</param>
        public void AddStreamOwners(IEnumerable<StreamOwnerInfo> newStreamOwners, bool priorizeNewSources = true)
        {
            // The list is replaced at the end of this block, so a separate lock object is used.
            lock (m_lock)
            {
                var newSourceOwnersParsed = new List<StreamOwnerInfo>();
                // Owners that share an id with a new owner are dropped, so each id appears once
                // and the new entry replaces the old one. This query is deferred and runs during
                // AddRange below, while the lock is still held.
                var OldSourceOwnersParsed = (from oldSourceOwners in m_streamOwners
                                             where !newStreamOwners.Any(newOwner => newOwner.OwnerId == oldSourceOwners.OwnerId)
                                             select oldSourceOwners);
                // Picks which group comes first. When new owners are prioritized, the first new
                // owner becomes MasterStreamOwner.
                if (priorizeNewSources)
                {
                    newSourceOwnersParsed.AddRange(newStreamOwners);
                    newSourceOwnersParsed.AddRange(OldSourceOwnersParsed);
                }
                else
                {
                    newSourceOwnersParsed.AddRange(OldSourceOwnersParsed);
                    newSourceOwnersParsed.AddRange(newStreamOwners);
                }
                // A new list is assigned so that enumerators already handed out keep iterating the
                // previous list.
                m_streamOwners = new List<StreamOwnerInfo>(newSourceOwnersParsed);
            }
        }

        /// <summary>
        /// Returns an enumerable from the StreamOwner list
        /// </summary>
        /// <returns>An enumerable of the streamOwners</returns>
        public IEnumerator<StreamOwnerInfo> GetEnumerator()
        {
            lock (m_lock)
            {
                // Only the creation of the enumerator is locked; iteration happens after the lock
                // is released.
                return m_streamOwners.GetEnumerator();
            }
        }

        /// <summary>
        /// Removes multiple streamOwners from the list
        /// </summary>
        /// <param name="streamOwners">The ids of the StreamOwners to remove</param>
        public void RemoveStreamOwners(IEnumerable<Guid> streamOwners)
        {
            lock (m_lock)
            {
                // Copies the ids once so a lazy sequence is not enumerated again for every owner
                // checked.
                var ownersList = streamOwners as ICollection<Guid> ?? streamOwners.ToList();
                m_streamOwners = m_streamOwners.Where(ownerInfo => !ownersList.Contains(ownerInfo.OwnerId)).ToList();
            }
        }

        /// <summary>
        /// Override For debugging purpose
        /// </summary>
        public override string ToString()
        {
            // Serializes in the format of the current feature version.
            return ToString(FeatureVersions.Current);
        }

        /// <summary>
        /// Override to string to serialize in a SPD or response message
        /// </summary>
        public string ToString(Version requestVersion)
        {
            lock (m_lock)
            {
                // The requested version selects the serialization format given to SerializeList.
                return StreamOwnerInfo.SerializeList(m_streamOwners, requestVersion);
            }
        }

        /// <summary>
        /// Returns the master StreamOwner on the list
        /// </summary>
        public StreamOwnerInfo MasterStreamOwner
        {
            // Reads without the lock and throws when the list is empty.
            get { return m_streamOwners.First(); }
        }

        #endregion methods

        #region interface implementation

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns a StreamOwnerList from a string
        /// </summary>
        /// <param name="value">The string value representing the stream owners</param>
        /// <returns>Returns a StreamOwnerList</returns>
        internal static StreamOwnerList Parse(string value)
        {
            StreamOwnerList newList = new StreamOwnerList();
            // Filled directly, without the deduplication and ordering that AddStreamOwners
            // applies.
            newList.m_streamOwners.AddRange(StreamOwnerInfo.DeserializeList(value));
            return newList;
        }

        #endregion interface implementation
    }
}
