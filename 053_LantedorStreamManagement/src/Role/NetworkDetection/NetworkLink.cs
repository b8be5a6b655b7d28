/*
 * Describes a network link between a source and a destination endpoint. Only their string forms
 * are serialized as data members. Each endpoint is parsed back from its string on first read and
 * then cached.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.Serialization;
using Lantedor.Net;
using Lantedor.StreamManagement.Role;


namespace Lantedor.StreamManagement.Role.NetworkDetection
{
    [DataContract]
    public class NetworkLink
    {
        /// <summary>
        /// Only the string forms are data members. After deserialization the cached endpoint fields
        /// are null, which makes the getters parse again.
        /// </summary>
        [DataMember]
        private readonly string m_destinationString;

        private IPEndPoint m_destinationEndPoint;

        [DataMember]
        private readonly string m_sourceString;

        private IPEndPoint m_sourceEndPoint;

        private const char Separator = ':';

        /// <summary>
        /// Destination endpoint of an <see cref="NetworkLink"/>
        /// </summary>
        public IPEndPoint Destination
        {
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "To be fixed by MI 75374")]
            get
            {
                // The null-coalescing assignment parses once with the Parse extension and reuses
                // the cached endpoint on later reads.
                return m_destinationEndPoint ?? (m_destinationEndPoint = m_destinationString.Parse());
            }
        }

        /// <summary>
        /// Source endpoint of an <see cref="NetworkLink"/>
        /// </summary>
        public IPEndPoint Source
        {
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "To be fixed by MI 75374")]
            get
            {
                return m_sourceEndPoint ?? (m_sourceEndPoint = m_sourceString.Parse());
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">Source of the <see cref="NetworkLink"/></param>
        /// <param name="destination">Destination of the <see cref="NetworkLink"/></param>
        public NetworkLink(IPEndPoint source, IPEndPoint destination)
        {
            // The endpoints are stored as their ToString text, and the getters later parse that
            // text. A null argument throws NullReferenceException here.
            m_sourceString = source.ToString();
            m_destinationString = destination.ToString();
        }
    }
}
