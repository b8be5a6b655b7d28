using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Media;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Represent a source for archive
    /// </summary>
    public class ArchiveSource : IArchiveSource, IEquatable<ArchiveSource>
    {
        /// <summary>
        /// The owner of the archive source. It can be empty
        /// </summary>
        public Guid ArchiveSourceOwner { get; set; }

        /// <summary>
        /// Is the list off all queryable archive sources
        /// </summary>
        public List<Guid> QueryableArchiveSources { get; set; }

        /// <summary>
        /// The playback sources.
        /// </summary>
        public IList<PlaybackSourceSelection> PlaybackSources { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveSource"/> class.
        /// </summary>
        /// <param name="archiveSourceOwner">The archive source owner.</param>
        public ArchiveSource(Guid archiveSourceOwner)
        {
            ArchiveSourceOwner = archiveSourceOwner;
            PlaybackSources = new List<PlaybackSourceSelection>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveSource"/> class.
        /// </summary>
        /// <param name="archiveSourceOwner">The archive source owner.</param>
        /// <param name="playbackSources">The playback sources.</param>
        public ArchiveSource(Guid archiveSourceOwner, IEnumerable<PlaybackSourceSelection> playbackSources)
        {
            ArchiveSourceOwner = archiveSourceOwner;
            // The incoming sequence is copied, so later changes to the caller's collection do not
            // affect this instance.
            PlaybackSources = new List<PlaybackSourceSelection>(playbackSources);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveSource"/> class.
        /// </summary>
        /// <param name="archiveSourceOwner">The archive source owner.</param>
        /// <param name="playbackSource">The playback source.</param>
        public ArchiveSource(Guid archiveSourceOwner, PlaybackSourceSelection playbackSource)
        {
            ArchiveSourceOwner = archiveSourceOwner;
            PlaybackSources = new List<PlaybackSourceSelection>() { playbackSource };
        }

        #region IEquatable

        /// <summary>
        /// Equality comparision for the ArchiveSource
        /// </summary>
        /// <param name="other">
        /// The other ArchiveSource to check the equality for
        /// </param>
        /// <returns>
        /// True if both objects are equal, otherwise, return false.
        /// </returns>
        public bool Equals(ArchiveSource other)
        {
            if (other == null)
                return false;

            // Two instances with an empty owner always compare equal, whatever their playback
            // sources, so an AnyArchiveSource matches every other owner-less source.
            if (ArchiveSourceOwner == Guid.Empty && other.ArchiveSourceOwner == Guid.Empty)
                return true;

            // Otherwise owners must match and at least one playback source must be shared; an
            // empty PlaybackSources list on either side makes the result false.
            return ArchiveSourceOwner.Equals(other.ArchiveSourceOwner)
                   && PlaybackSources.Intersect(other.PlaybackSources).Any();
        }

        #endregion
    }

    /// <summary>
    /// Special type of archive source use to search in every archive source.
    /// </summary>
    public class AnyArchiveSource : ArchiveSource
    {
        /// <summary>
        /// Initializes an empty instance of the <see cref="AnyArchiveSource"/> class.
        /// </summary>
        public AnyArchiveSource()
            : base(Guid.Empty)
        { }
    }

    /// <summary>
    /// Helper class 
    /// </summary>
    public class ArchiveSourceHelper
    {
        /// <summary>
        /// Returns the archive source owner name.
        /// </summary>
        /// <param name="entityManager">Entity manager</param>
        /// <param name="archiveSource">Archive source</param>
        /// <returns>The archive source owner name, depends on its type</returns>
        public static string GetArchiveSourceName(IWFEntity entityManager, Guid archiveSource)
        {
            // The archive name is dependant on the type of archive source.
            // It can either be an Archiver or one of its agents
            var biObj = entityManager.GetEntity<IBOEntity>(archiveSource);

            if (biObj != null)
            {
                // For an agent, the name shown is that of the archiver owning it (its master
                // role); the agent's own name is used only when that archiver cannot be resolved.
                if (biObj.Type == Lantedor.Synergis.Common.Enumerations.EntityType.Agent)
                {
                    var archiver = entityManager.GetEntity<IBOEntity>(biObj.Owners.MasterRole);

                    if (archiver != null)
                        return archiver.Name;

                    return biObj.Name;
                }

                return biObj.Name;
            }

            // An unknown or unresolved entity yields an empty string rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Get the queryable archive sources of the <paramref name="cameraId"/> 
        /// </summary>
        /// <param name="cameraId">The camera unique identifier</param>
        /// <param name="proxy">The datastore proxy</param>
        /// <returns>All the queryable archive source, empty list is none are available</returns>
        public static IEnumerable<IArchiveSource> GetArchiveSources(Guid cameraId, IDatastoreProxy proxy)
        {
            var archiveSources = new List<IArchiveSource>();
            // The owners flag is requested so that camera.Owners.Roles can be enumerated below.
            var camera = proxy.EntityManager.GetEntity<IBOCamera>(cameraId, Lantedor.Synergis.Common.Enumerations.EntityType.Camera, Lantedor.Synergis.Common.Enumerations.ValidFlags.GetOwnersFlag);

            if (camera != null && camera.Owners != null)
            {
                foreach (var roleID in camera.Owners.Roles)
                {
                    // The specific XML is requested because the Omnicast federation branch
                    // deserializes owner.SpecificXml.
                    var owner = proxy.EntityManager.GetEntity<IBORole>(roleID, Lantedor.Synergis.Common.Enumerations.EntityType.Role, Lantedor.Synergis.Common.Enumerations.ValidFlags.GetSpecificXml);

                    if (owner != null)
                    {
                        // Owner of the archive Source
                        var archiveSource = new ArchiveSource(owner.EntityGuid);

                        // Append archive source
                        if (owner.RoleType == RoleGuids.Archiver && owner.Agents != null)
                        {
                            // Each archiver agent becomes its own ArchiverIn playback source under
                            // the archiver as owner.
                            owner.Agents.ForEach(o => archiveSource.PlaybackSources.Add(new PlaybackSourceSelection(o, PlaybackSourceType.ArchiverIn)));
                            archiveSources.Add(archiveSource);
                        }
                        else if (owner.RoleType == RoleGuids.AuxiliaryArchiver || owner.RoleType == RoleGuids.SecurityCenterFederation)
                        {
                            // Auxiliary archivers and Security Center federations play back
                            // through the role itself, so the owner is also the single playback
                            // source.
                            var sourceType = owner.RoleType == RoleGuids.AuxiliaryArchiver ? PlaybackSourceType.ArchiverOut : PlaybackSourceType.FederationOut;
                            archiveSource.PlaybackSources.Add(new PlaybackSourceSelection(archiveSource.ArchiveSourceOwner, sourceType));
                            archiveSources.Add(archiveSource);
                        }
                        else if (owner.RoleType == RoleGuids.OmnicastFederation)
                        {
                            var playbackType = PlaybackSourceType.FederationOut;
                            var federationRole = XmlOmnicast.Deserialize(owner.SpecificXml);
                            // In redirection mode each redirector is added ahead of the federation
                            // role itself, keeping the role as the last fallback source.
                            if (federationRole.VideoRedirectionMode)
                            {
                                federationRole.Redirectors.ForEach(x => archiveSource.PlaybackSources.Add(new PlaybackSourceSelection(x.RedirectorId, playbackType)));
                            }

                            archiveSource.PlaybackSources.Add(new PlaybackSourceSelection(archiveSource.ArchiveSourceOwner, playbackType));
                            archiveSources.Add(archiveSource);
                        }
                    }
                }
            }
            // Roles of any other type are ignored; an empty list is returned when the camera or
            // its owners cannot be read.
            return archiveSources;
        }

        /// <summary>
        /// Return the default archive source of the specified camera.
        /// </summary>
        /// <param name="cameraId">Camera Guid</param>
        /// <param name="proxy">Datastore proxy</param>
        /// <returns>An ArchiveSource object representing the default archive source of the specified camera.</returns>
        public static IArchiveSource GetDefaultPlaybackSource(Guid cameraId, IDatastoreProxy proxy)
        {
            if (proxy == null)
                return null;

            var camera = proxy.EntityManager.GetEntity<IBOCamera>(cameraId);
            if (camera == null)
                return null;
            
            var playbackAgent = Guid.Empty;
            var archiveOwner = Guid.Empty;
            // The globally configured preferred source type decides which owner and agent are
            // looked up below, and it is also the type of the returned playback source.
            var preferredPlaybackSource = GlobalMediaConfiguration.PrioritizedPlaybackSourceType;

            if (camera.Owners != null)
            {
                switch (preferredPlaybackSource)
                {
                    case PlaybackSourceType.Redirector:
                        // For redirector playback the camera itself is used as the archive owner.
                        archiveOwner = camera.EntityGuid;
                        if (camera.Owners.MasterRoleType == Lantedor.Synergis.Common.Enumerations.ExternalSystemType.Archiver)
                        {
                            var archiverRole = proxy.EntityManager.GetEntity<IBORole>(camera.Owners.MasterRole,
                                Lantedor.Synergis.Common.Enumerations.EntityType.Role,
                                Lantedor.Synergis.Common.Enumerations.ValidFlags.Enabled
                                | Lantedor.Synergis.Common.Enumerations.ValidFlags.GetAgentIds);

                            if (archiverRole != null)
                            {
                                foreach (var agentId in archiverRole.Agents)
                                {
                                    var agent = proxy.EntityManager.GetEntity<IBOAgent>(agentId,
                                        Lantedor.Synergis.Common.Enumerations.EntityType.Agent,
                                        Lantedor.Synergis.Common.Enumerations.ValidFlags.Running);

                                    // Only a running agent hosted on the archiver's current server
                                    // is picked; the first match wins.
                                    if (agent != null
                                        && agent.ServerId == archiverRole.CurrentServer)
                                    {
                                        playbackAgent = agent.EntityGuid;
                                        break;
                                    }
                                }
                            }
                        }

                        break;
                    case PlaybackSourceType.FederationOut:
                        if (camera.Owners.MasterRoleType == Lantedor.Synergis.Common.Enumerations.ExternalSystemType.Federation
                            || camera.Owners.MasterRoleType == Lantedor.Synergis.Common.Enumerations.ExternalSystemType.OmnicastFederation)
                        {
                            // For a federated camera, the federation role is both the owner and
                            // the playback source.
                            playbackAgent = archiveOwner = camera.Owners.MasterRole;
                        }

                        break;

                    case PlaybackSourceType.ArchiverOut:
                        foreach (var roleId in camera.Owners.Roles)
                        {
                            var currentRole = proxy.EntityManager.GetEntity<IBORole>(roleId);
                            // The first auxiliary archiver role among the camera's owners is used;
                            // later ones are ignored.
                            if (currentRole != null && currentRole.RoleType == RoleGuids.AuxiliaryArchiver)
                            {
                                playbackAgent = currentRole.EntityGuid;
                                archiveOwner = currentRole.EntityGuid;
                                break;
                            }
                        }

                        break;
                    case PlaybackSourceType.ArchiverIn:
                        if (camera.Owners.MasterRoleType == Lantedor.Synergis.Common.Enumerations.ExternalSystemType.Archiver)
                        {
                            var archiver = proxy.EntityManager.GetEntity<IBORole>(camera.Owners.MasterRole,
                                Lantedor.Synergis.Common.Enumerations.EntityType.Role,
                                Lantedor.Synergis.Common.Enumerations.ValidFlags.Enabled
                                | Lantedor.Synergis.Common.Enumerations.ValidFlags.GetAgentIds);

                            if (archiver != null)
                            {
                                archiveOwner = archiver.EntityGuid;

                                foreach (var agentId in archiver.Agents)
                                {
                                    var agent = proxy.EntityManager.GetEntity<IBOAgent>(agentId,
                                        Lantedor.Synergis.Common.Enumerations.EntityType.Agent,
                                        Lantedor.Synergis.Common.Enumerations.ValidFlags.Running);

                                    if (agent != null
                                        && agent.ServerId == archiver.CurrentServer)
                                    {
                                        playbackAgent = agent.EntityGuid;
                                        break;
                                    }
                                }
                            }
                        }

                        break;
                }
            }


            // A result is always returned once the camera exists; when nothing matched, owner and
            // agent stay Guid.Empty, so it compares equal to any other owner-less source.
            return new ArchiveSource(archiveSourceOwner: archiveOwner, playbackSource: new PlaybackSourceSelection(playbackAgent, preferredPlaybackSource));
        }
    }
}
