// The "Archiver" service of the agent (IArchiver), registered by ArchiverAgent.OnInitialize and
// missing from the first commit: written from its callers. It hands each call to the recording
// engine's wrapper set by SetOmnicastArchiver and raises the wrapper's events as its own; the
// mastership, entity configuration and blocking changes the role makes are told to the agent too.
namespace Lantedor.Archiver
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Archiver.ArchiveGeneration;
    using Lantedor.Archiver.Common;
    using Lantedor.Archiver.Common.EventArgs;
    using Lantedor.Archiver.Common.Interfaces;
    using Lantedor.Archiver.Entities.Entities;
    using Lantedor.ServiceModel.Publishing;
    using Lantedor.StreamManagement.Provider.BlockCamera;

    /// <summary>
    /// Exposes the recording engine wrapper as the agent's IArchiver. Each call goes through
    /// Archiver to the wrapper, and each wrapper event comes back through an On... handler and is
    /// raised again with this manager as sender. Three calls (mastership, entity configuration,
    /// blocking) also raise an event of their own once the wrapper has taken them.
    /// </summary>
    internal class ArchiverManager : LantedorService, IArchiver
    {
        /// <summary>
        /// Null until SetOmnicastArchiver, and null again after ReleaseOmnicastArchiver, which
        /// OnDispose calls; the Archiver property turns that null into an
        /// InvalidOperationException.
        /// </summary>
        private IOmnicastArchiver m_omnicastArchiver;

        public event EventHandler<OmnicastEventArgs> OmnicastArchiverEventSent;
        public event EventHandler<RecordingStateChangedEventArgs> RecordingStateChanged;
        public event EventHandler<ArchiverRunningStateChangedArgs> ArchiverRunningStateChanged;
        public event EventHandler<TransferVideoErrorEventArgs> TransferVideoError;
        public event EventHandler<SecurityTokenRequestEventArgs> SecurityTokenRequested;
        public event EventHandler<EntityDiscoveredEventArgs> EntityDiscovered;
        public event EventHandler<EntityConfigurationChangedEventArgs> EntityConfigurationChanged;
        public event EventHandler<EntityRemovedByArchiverEventArgs> EntityRemoved;

        /// <summary>The role changed which encoders this agent records as master.</summary>
        public event EventHandler<EventArgs<MastershipChangeRequests>> MastershipnessChange;

        /// <summary>The role set the configuration of some entities.</summary>
        public event EventHandler<EventArgs<Entities.Entity[]>> EntityConfigurationChangedByRole;

        /// <summary>The role blocked or unblocked a camera.</summary>
        public event EventHandler<BlockCameraEventArgs> CameraBlocked;

        /// <summary>
        /// Set only by SetOmnicastArchiver, so it stays Guid.Empty until a wrapper is set, and
        /// keeps its last value after the wrapper is released.
        /// </summary>
        public Guid AgentId { get; private set; }

        /// <summary>
        /// Every forwarded IArchiver call reads the wrapper here. A call made before
        /// SetOmnicastArchiver or after disposal therefore fails with an InvalidOperationException
        /// and a message rather than a NullReferenceException; GetAgentUtcTime alone never reads
        /// it.
        /// </summary>
        private IOmnicastArchiver Archiver
        {
            get
            {
                if (m_omnicastArchiver == null)
                    throw new InvalidOperationException("The archiver manager has no recording engine yet.");
                return m_omnicastArchiver;
            }
        }

        /// <summary>Sets the engine wrapper the calls go to, and takes its events.</summary>
        internal void SetOmnicastArchiver(Guid agentId, IOmnicastArchiver omnicastArchiver)
        {
            // Checked before anything is released, so a null argument leaves the current wrapper,
            // its handlers and AgentId as they were.
            if (omnicastArchiver == null)
                throw new ArgumentNullException("omnicastArchiver");
            // Unhooks the previous wrapper first, so its events stop reaching this manager.
            // Setting the same wrapper twice unhooks and rehooks it, which keeps each handler
            // attached once instead of twice.
            ReleaseOmnicastArchiver();
            AgentId = agentId;
            m_omnicastArchiver = omnicastArchiver;
            // These subscriptions must stay the same as the unsubscriptions in
            // ReleaseOmnicastArchiver; an event added here and not there would stay attached to a
            // released wrapper and keep raising through this manager.
            omnicastArchiver.OmnicastArchiverEventSent += OnOmnicastArchiverEventSent;
            omnicastArchiver.RecordingStateChanged += OnRecordingStateChanged;
            omnicastArchiver.ArchiverRunningStateChanged += OnArchiverRunningStateChanged;
            omnicastArchiver.TransferVideoError += OnTransferVideoError;
            omnicastArchiver.SecurityTokenRequested += OnSecurityTokenRequested;
            omnicastArchiver.EntityDiscovered += OnEntityDiscovered;
            omnicastArchiver.EntityConfigurationChanged += OnEntityConfigurationChanged;
            omnicastArchiver.EntityRemoved += OnEntityRemoved;
        }

        private void ReleaseOmnicastArchiver()
        {
            var archiver = m_omnicastArchiver;
            // There is nothing to undo when no wrapper was ever set or it was already released,
            // which lets both SetOmnicastArchiver and OnDispose call this unconditionally.
            if (archiver == null)
                return;
            archiver.OmnicastArchiverEventSent -= OnOmnicastArchiverEventSent;
            archiver.RecordingStateChanged -= OnRecordingStateChanged;
            archiver.ArchiverRunningStateChanged -= OnArchiverRunningStateChanged;
            archiver.TransferVideoError -= OnTransferVideoError;
            archiver.SecurityTokenRequested -= OnSecurityTokenRequested;
            archiver.EntityDiscovered -= OnEntityDiscovered;
            archiver.EntityConfigurationChanged -= OnEntityConfigurationChanged;
            archiver.EntityRemoved -= OnEntityRemoved;
            // Cleared after the handlers are removed, so later IArchiver calls hit the
            // InvalidOperationException in Archiver.
            m_omnicastArchiver = null;
        }

        protected override void OnDispose()
        {
            // Detaches from the wrapper before the base disposal, so events the wrapper raises
            // afterwards no longer reach this manager's listeners.
            ReleaseOmnicastArchiver();
            base.OnDispose();
        }

        #region IArchiver

        /// <summary>
        /// The calls below pass their arguments through unchanged and raise nothing here. Whatever
        /// the wrapper throws reaches the caller, and whatever it raises comes back through the
        /// On... handlers.
        /// </summary>
        public void StartRecording(Guid camera, RecordingInitiator initiator, TimeSpan length) { Archiver.StartRecording(camera, initiator, length); }
        public void StopRecording(Guid camera, RecordingInitiator initiator, TimeSpan lengthBeforeStop) { Archiver.StopRecording(camera, initiator, lengthBeforeStop); }
        public void BoostQuality(Guid camera, BoostQuality quality) { Archiver.BoostQuality(camera, quality); }
        public void AddEditBookmark(Guid camera, DateTime? timestamp, string description, bool edit, bool forPlayback) { Archiver.AddEditBookmark(camera, timestamp, description, edit, forPlayback); }
        public void DeleteBookmark(Guid camera, DateTime timestamp) { Archiver.DeleteBookmark(camera, timestamp); }
        public void StartProtection(Guid camera, TimeSpan applyingProtectionFor, TimeSpan protectionLength) { Archiver.StartProtection(camera, applyingProtectionFor, protectionLength); }
        public void StopProtection(Guid camera, TimeSpan stopApplyingProtectionIn) { Archiver.StopProtection(camera, stopApplyingProtectionIn); }
        public void ProtectFile(Guid camera, string filePath, DateTime fileStartTime, DateTime fileStopTime, TimeSpan protectionLength) { Archiver.ProtectFile(camera, filePath, fileStartTime, fileStopTime, protectionLength); }
        public void UnprotectFile(Guid camera, string filePath, DateTime fileStartTime, DateTime fileStopTime) { Archiver.UnprotectFile(camera, filePath, fileStartTime, fileStopTime); }
        public void DeleteFile(Guid camera, string filePath) { Archiver.DeleteFile(camera, filePath); }
        public void UpdateStats(bool quick) { Archiver.UpdateStats(quick); }
        public void TransferVideo(Guid sourceEncoder, Guid destinationEncoder, string destinationEncoderName, Guid context) { Archiver.TransferVideo(sourceEncoder, destinationEncoder, destinationEncoderName, context); }
        public void StartTricklingAction(TricklingAction tricklingCommand) { Archiver.StartTricklingAction(tricklingCommand); }
        /// <summary>
        /// Answered from this machine's clock without the wrapper, so it works even before
        /// SetOmnicastArchiver.
        /// </summary>
        public DateTime GetAgentUtcTime() { return DateTime.UtcNow; }
        public void RemoveEntity(Guid entity, bool deleteVideoFiles) { Archiver.RemoveEntity(entity, deleteVideoFiles); }
        public void AbortArchiveGeneration(bool revert) { Archiver.AbortArchiveGeneration(revert); }
        public ArchiveGenerationManager.ArchiveGenerationStatus GenerateArchive(List<ArchiveGenerationCamera> cameras, ArchiveGenerationConfiguration archiveGenerationConfiguration, int frameRate, int bitRate) { return Archiver.GenerateArchive(cameras, archiveGenerationConfiguration, frameRate, bitRate); }
        public ArchiveGenerationProgress GetArchiveGenerationProgress() { return Archiver.GetArchiveGenerationProgress(); }
        public void RevokeCertificate(Dictionary<string, List<Guid>> certificates) { Archiver.RevokeCertificate(certificates); }
        public void SetSecurityToken(string token, DateTime tokenValidity, Guid context) { Archiver.SetSecurityToken(token, tokenValidity, context); }

        public void SetRecordingMastership(MastershipChangeRequests mastership)
        {
            // The wrapper is told first. If it throws, MastershipnessChange is not raised, so
            // listeners only hear of requests the wrapper took. A null request list is passed on
            // as it is.
            Archiver.SetRecordingMastership(mastership);
            Raise(MastershipnessChange, new EventArgs<MastershipChangeRequests>(mastership));
        }

        public void SetEntityConfig(Entities.Entity[] entities)
        {
            // Same order as SetRecordingMastership: EntityConfigurationChangedByRole follows only
            // a call the wrapper did not refuse, and is built from the array it was given.
            Archiver.SetEntityConfig(entities);
            Raise(EntityConfigurationChangedByRole, new EventArgs<Entities.Entity[]>(entities));
        }

        public void BlockCamera(Guid videoEncoderGuid, bool isBlocking, DateTime startTime, DateTime endTime, int blockLevel, int userLevel)
        {
            Archiver.BlockCamera(videoEncoderGuid, isBlocking, startTime, endTime, blockLevel, userLevel);
            // The event is built from the same six arguments the wrapper got, and only after the
            // wrapper has returned.
            Raise(CameraBlocked, new BlockCameraEventArgs(videoEncoderGuid, isBlocking, startTime, endTime, blockLevel, userLevel));
        }

        #endregion

        /// <summary>
        /// Shared by every event here; an event with no subscribers is a null delegate, hence the
        /// check. The delegate is taken as a parameter when Raise is called, so an unsubscription
        /// between the check and the call cannot null it. An exception from a listener propagates
        /// to whoever raised the event: the wrapper for forwarded events, or the IArchiver caller
        /// for the three role events.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Each handler drops the wrapper's sender and raises the wrapper's own arguments object
        /// again, so listeners of this manager see the manager as sender.
        /// </summary>
        private void OnOmnicastArchiverEventSent(object sender, OmnicastEventArgs e) { Raise(OmnicastArchiverEventSent, e); }
        private void OnRecordingStateChanged(object sender, RecordingStateChangedEventArgs e) { Raise(RecordingStateChanged, e); }
        private void OnArchiverRunningStateChanged(object sender, ArchiverRunningStateChangedArgs e) { Raise(ArchiverRunningStateChanged, e); }
        private void OnTransferVideoError(object sender, TransferVideoErrorEventArgs e) { Raise(TransferVideoError, e); }
        private void OnSecurityTokenRequested(object sender, SecurityTokenRequestEventArgs e) { Raise(SecurityTokenRequested, e); }
        private void OnEntityDiscovered(object sender, EntityDiscoveredEventArgs e) { Raise(EntityDiscovered, e); }
        private void OnEntityConfigurationChanged(object sender, EntityConfigurationChangedEventArgs e) { Raise(EntityConfigurationChanged, e); }
        private void OnEntityRemoved(object sender, EntityRemovedByArchiverEventArgs e) { Raise(EntityRemoved, e); }
    }
}
