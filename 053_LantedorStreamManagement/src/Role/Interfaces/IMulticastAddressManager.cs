using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role.DataLayer;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Hands out multicast end points to stream sources and takes them back. Existing streams that
    /// already hold an end point keep it; only those without one get a new end point, and those are
    /// returned in updatedStreams. Every assignation is reported with its stream token and end
    /// point. Free addresses default to IPv4. End points passed to Deallocate become available to
    /// later requests. The interface has no access modifier, so it is internal to this assembly.
    /// </summary>
    interface IMulticastAddressManager
    {
        /// <summary>
        /// Deallocates multicast addresses
        /// </summary>
        /// <param name="multicastEndPoints">Multicast end point to make available again.</param>
        void Deallocate(IEnumerable<IPEndPoint> multicastEndPoints);

        /// <summary>
        /// Gets IP end points given an existing stream sources. <br/>
        /// If a stream in <paramref name="streamSources"/> doesn't have an end point, a new one will be assigned to the stream source in <paramref name="updatedStreams"/>.
        /// </summary>
        /// <param name="streamSources">Stream sources information</param>
        /// <param name="updatedStreams">Indicates stream source with an assigned end point</param>
        /// <param name="multicastAssignations">Indicates all multicast assignations with <see cref="StreamSource.StreamToken"/> and <see cref="MulticastAssignation.EndPoint"/>.</param>
        void GetMulticastAddressAssignationsForExistingStreams(IList<Tuple<StreamSource, StreamSource>> streamSources, out List<StreamSource> updatedStreams, out List<MulticastAssignation> multicastAssignations);

        /// <summary>
        /// Gets IP end points given new stream sources
        /// </summary>
        /// <param name="streamSources">Stream sources information</param>
        /// <param name="multicastAssignations">Indicates all multicast assignations with <see cref="StreamSource.StreamToken"/> and <see cref="MulticastAssignation.EndPoint"/>.</param>
        void GetMulticastAddressAssignationsForNewStreams(List<StreamSource> streamSources, out List<MulticastAssignation> multicastAssignations);

        /// <summary>
        /// Gets free multicast addresses
        /// </summary>
        /// <param name="count">Number of end points</param>
        /// <param name="addressFamily">The address family</param>
        /// <returns>End points</returns>
        List<IPEndPoint> GetFreeMulticastAddresses(int count, AddressFamily addressFamily = AddressFamily.InterNetwork);

        /// <summary>
        /// Gets the start multicast address
        /// </summary>
        IPEndPoint StartMulticastAddress { get; }
    }
}
