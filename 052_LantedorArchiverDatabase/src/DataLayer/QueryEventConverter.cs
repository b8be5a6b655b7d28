/*
 * Translates event kinds in both directions between the EventType enumeration from the common
 * library and the QueryEventType enumeration, using two independent switch statements that hold no
 * state and need no call order. ToOmnicastEvent folds the three video motion members into one
 * query kind, and it sends every EventType it does not list to QueryEventType_Invalid. ToScEvent
 * reverses each pair that the first switch produces, sending motion back to plain VideoUnitMotion.
 * It returns default(EventType) for anything it does not list, QueryEventType_Invalid included.
 * Because the two tables are kept by hand, an event kind added to either enumeration needs a case
 * in both methods.
 */
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// A static class with only pure functions, so its methods can be called from any thread
    /// without locking or setup.
    /// </summary>
    public static class QueryEventConverter
    {
        /// <summary>
        /// Maps an EventType to its QueryEventType counterpart through a flat switch with no
        /// lookups or allocation. The result depends only on the argument. Any member or cast
        /// integer value that matches no case label comes back as QueryEventType_Invalid rather
        /// than throwing, so callers that need a real kind must test for that value themselves.
        /// </summary>
        public static QueryEventType ToOmnicastEvent(EventType synergisEvent)
        {
            // Each case returns directly, so there is no fall-through apart from the stacked
            // labels just below. A member's position in this list does not affect the result.
            switch (synergisEvent)
            {
                // These three labels share one return, so the forward mapping loses which motion
                // variant occurred. For example, VideoUnitMotionStateOff becomes
                // QueryEventType_Motion, and ToScEvent turns that back into VideoUnitMotion rather
                // than the original state-off member.
                case EventType.VideoUnitMotion:
                case EventType.VideoUnitMotionStateOn:
                case EventType.VideoUnitMotionStateOff:
                    return QueryEventType.QueryEventType_Motion;
                // The two bookmark kinds and the ten start and stop archiving kinds that follow
                // each map one-to-one. ToScEvent mirrors every one of them, so these values
                // survive a round trip unchanged.
                case EventType.LiveUserBookmark:
                    return QueryEventType.QueryEventType_LiveUserBookmark;
                case EventType.PlaybackUserBookmark:
                    return QueryEventType.QueryEventType_PlaybackUserBookmark;
                case EventType.ArchivingStartedManual:
                    return QueryEventType.QueryEventType_StartArchivingManual;
                case EventType.ArchivingStopedManual:
                    return QueryEventType.QueryEventType_StopArchivingManual;
                case EventType.ArchivingStartedMotion:
                    return QueryEventType.QueryEventType_StartArchivingMotion;
                case EventType.ArchivingStopedMotion:
                    return QueryEventType.QueryEventType_StopArchivingMotion;
                case EventType.ArchivingStartedExternal:
                    return QueryEventType.QueryEventType_StartArchivingExternal;
                case EventType.ArchivingStopedExternal:
                    return QueryEventType.QueryEventType_StopArchivingExternal;
                case EventType.ArchivingStartedAlarm:
                    return QueryEventType.QueryEventType_StartArchivingAlarm;
                case EventType.ArchivingStopedAlarm:
                    return QueryEventType.QueryEventType_StopArchivingAlarm;
                case EventType.ArchivingStartedAutomatic:
                    return QueryEventType.QueryEventType_StartArchivingAutomatic;
                case EventType.ArchivingStopedAutomatic:
                    return QueryEventType.QueryEventType_StopArchivingAutomatic;
                // ArchivingDelete maps to the shorter QueryEventType_Delete name. The reverse
                // switch maps QueryEventType_Delete back to ArchivingDelete.
                case EventType.ArchivingDelete:
                    return QueryEventType.QueryEventType_Delete;
                // From here the target names change prefix: VideoUnit members on this side usually
                // become Unit or Camera members on the query side. The pairing is decided by each
                // case label and not by any naming rule, so each entry must be read on its own.
                case EventType.VideoUnitSignalLost:
                    return QueryEventType.QueryEventType_UnitSignalLost;
                case EventType.VideoUnitSignalRecovered:
                    return QueryEventType.QueryEventType_UnitSignalRecovered;
                // The PTZ and zoom members map to CameraPtz and CameraZoom query kinds. Pan-tilt
                // activity and zoom activity stay separate on both sides.
                case EventType.VideoUnitPTZActive:
                    return QueryEventType.QueryEventType_CameraPtzActive;
                case EventType.VideoUnitPTZStopped:
                    return QueryEventType.QueryEventType_CameraPtzStopped;
                case EventType.VideoUnitPTZZoomActive:
                    return QueryEventType.QueryEventType_CameraZoomActive;
                case EventType.VideoUnitPTZZoomStopped:
                    return QueryEventType.QueryEventType_CameraZoomStopped;
                case EventType.VideoUnitPTZLocked:
                    return QueryEventType.QueryEventType_CameraPtzLocked;
                // The tense changes here: Loss on the EventType side pairs with Lost on the query
                // side, for both transmission and RTP packet loss. The reverse switch undoes this
                // exactly.
                case EventType.VideoUnitTransmissionLoss:
                    return QueryEventType.QueryEventType_UnitTransmissionLost;
                case EventType.VideoUnitRtpPacketLoss:
                    return QueryEventType.QueryEventType_UnitRtpPacketLost;
                case EventType.ArchiverBackupStarted:
                    return QueryEventType.QueryEventType_ArchiverBackupStarted;
                case EventType.ArchiverBackupFailed:
                    return QueryEventType.QueryEventType_ArchiverBackupFailed;
                case EventType.ArchiverBackupSucceeded:
                    return QueryEventType.QueryEventType_ArchiverBackupSucceeded;
                // The archiver health members from here down to ArchivingStopped keep the same
                // name after the QueryEventType_ prefix. The exceptions are VideoUnitNotArchiving
                // and ArchiverLostConnection, whose query names differ.
                case EventType.ArchiverProtectionThresholdExceeded:
                    return QueryEventType.QueryEventType_ArchiverProtectionThresholdExceeded;
                case EventType.ArchivingQueueFull:
                    return QueryEventType.QueryEventType_ArchivingQueueFull;
                // The VideoUnit-to-Camera renaming also applies to the not-archiving state, so a
                // search for "NotArchiving" alone finds both sides.
                case EventType.VideoUnitNotArchiving:
                    return QueryEventType.QueryEventType_CameraNotArchiving;
                // ArchiverLostConnection pairs with the shorter QueryEventType_ArchiverLost.
                // ToScEvent restores the longer name, so the round trip is still lossless.
                case EventType.ArchiverLostConnection:
                    return QueryEventType.QueryEventType_ArchiverLost;
                case EventType.ArchiverConnected:
                    return QueryEventType.QueryEventType_ArchiverConnected;
                case EventType.ArchiverCanWrite:
                    return QueryEventType.QueryEventType_ArchiverCanWrite;
                case EventType.ArchiverDatabaseLost:
                    return QueryEventType.QueryEventType_ArchiverDatabaseLost;
                case EventType.ArchiverDatabaseRecovered:
                    return QueryEventType.QueryEventType_ArchiverDatabaseRecovered;
                case EventType.ArchiverDiskChanged:
                    return QueryEventType.QueryEventType_ArchiverDiskChanged;
                case EventType.ArchiverDiskFull:
                    return QueryEventType.QueryEventType_ArchiverDiskFull;
                case EventType.ArchiverDiskLoad:
                    return QueryEventType.QueryEventType_ArchiverDiskLoad;
                case EventType.ArchiverInvalidCustomEncryption:
                    return QueryEventType.QueryEventType_ArchiverInvalidCustomEncryption;
                case EventType.ArchiverCantWrite:
                    return QueryEventType.QueryEventType_ArchiverCantWrite;
                case EventType.ArchiverCantWriteToSpecifiedDisk:
                    return QueryEventType.QueryEventType_ArchiverCantWriteToSpecifiedDisk;
                case EventType.ArchivingStopped:
                    return QueryEventType.QueryEventType_ArchivingStopped;
                // The path-length member has a different name on each side:
                // ArchiverDiskTooLongAbsolutePath here and QueryEventType_ArchiverPathTooLong
                // there.
                case EventType.ArchiverDiskTooLongAbsolutePath:
                    return QueryEventType.QueryEventType_ArchiverPathTooLong;
                // The license plate and video analytics members that follow drop the VideoUnit
                // prefix on the query side. Each one has an exact inverse in ToScEvent.
                case EventType.VideoUnitLicensePlateInSight:
                    return QueryEventType.QueryEventType_LicensePlateInSight;
                case EventType.VideoUnitLicensePlateOutOfSight:
                    return QueryEventType.QueryEventType_LicensePlateOutOfSight;
                case EventType.VideoUnitLicensePlateReading:
                    return QueryEventType.QueryEventType_LicensePlateReading;
                case EventType.VideoUnitObjectConditionChange:
                    return QueryEventType.QueryEventType_ObjectConditionChange;
                case EventType.VideoUnitObjectCrossedLine:
                    return QueryEventType.QueryEventType_ObjectCrossedLine;
                case EventType.VideoUnitObjectEntered:
                    return QueryEventType.QueryEventType_ObjectEntered;
                case EventType.VideoUnitObjectExited:
                    return QueryEventType.QueryEventType_ObjectExited;
                case EventType.VideoUnitObjectFall:
                    return QueryEventType.QueryEventType_ObjectFall;
                case EventType.VideoUnitObjectFollowingRoute:
                    return QueryEventType.QueryEventType_ObjectFollowingRoute;
                case EventType.VideoUnitObjectInField:
                    return QueryEventType.QueryEventType_ObjectInField;
                case EventType.VideoUnitObjectLeft:
                    return QueryEventType.QueryEventType_ObjectLeft;
                case EventType.VideoUnitObjectLoitering:
                    return QueryEventType.QueryEventType_ObjectLoitering;
                case EventType.VideoUnitObjectMerged:
                    return QueryEventType.QueryEventType_ObjectMerged;
                case EventType.VideoUnitObjectRemoved:
                    return QueryEventType.QueryEventType_ObjectRemoved;
                case EventType.VideoUnitObjectRun:
                    return QueryEventType.QueryEventType_ObjectRun;
                case EventType.VideoUnitObjectSlide:
                    return QueryEventType.QueryEventType_ObjectSlide;
                case EventType.VideoUnitObjectSplit:
                    return QueryEventType.QueryEventType_ObjectSplit;
                case EventType.VideoUnitObjectStopped:
                    return QueryEventType.QueryEventType_ObjectStopped;
                // Tailgating loses only the VideoUnit prefix, while the two tampering members that
                // follow gain a Camera prefix.
                case EventType.VideoUnitTailgating:
                    return QueryEventType.QueryEventType_Tailgating;
                case EventType.VideoUnitTampering:
                    return QueryEventType.QueryEventType_CameraTampering;
                // Disabled on this side pairs with Off on the query side. Matching by name alone
                // would miss this pair.
                case EventType.VideoUnitTamperingDisabled:
                    return QueryEventType.QueryEventType_CameraTamperingOff;
                // VideoUnitUndefined is a real mapped member and must not be confused with the
                // Invalid fallback. It maps to QueryEventType_Undefined, and ToScEvent maps that
                // back, so it round-trips.
                case EventType.VideoUnitUndefined:
                    return QueryEventType.QueryEventType_Undefined;
                case EventType.VideoUnitAudioAlarm:
                    return QueryEventType.QueryEventType_AudioAlarm;
                case EventType.VideoUnitFaceDetected:
                    return QueryEventType.QueryEventType_FaceDetected;
                // The block start and stop members become Camera-prefixed query kinds, in the same
                // way as the PTZ and tampering members above.
                case EventType.VideoUnitStartBlock:
                    return QueryEventType.QueryEventType_CameraStartBlock;
                case EventType.VideoUnitStopBlock:
                    return QueryEventType.QueryEventType_CameraStopBlock;
                case EventType.VideoUnitDirectionAlarm:
                    return QueryEventType.QueryEventType_DirectionAlarm;
                // The analytics members from adaptive motion down to direction changes are all
                // one-to-one. Unlike the three stacked motion labels, adaptive motion keeps its
                // own query kind and is not folded into QueryEventType_Motion.
                case EventType.VideoUnitAdaptiveMotion:
                    return QueryEventType.QueryEventType_AdaptiveMotion;
                case EventType.VideoUnitObjectCountReached:
                    return QueryEventType.QueryEventType_ObjectCountReached;
                case EventType.VideoUnitCrowdDetected:
                    return QueryEventType.QueryEventType_CrowdDetected;
                case EventType.VideoUnitFaceRecognized:
                    return QueryEventType.QueryEventType_FaceRecognized;
                case EventType.VideoUnitObjectDetected:
                    return QueryEventType.QueryEventType_ObjectDetected;
                // The heat-map, count, velocity and direction change members have exact inverses
                // lower down, so they keep their identity across a round trip.
                case EventType.VideoUnitHeatMapChanged:
                    return QueryEventType.QueryEventType_HeatMapChanged;
                case EventType.VideoUnitObjectCountChanged:
                    return QueryEventType.QueryEventType_ObjectCountChanged;
                case EventType.VideoUnitObjectVelocityChanged:
                    return QueryEventType.QueryEventType_ObjectVelocityChanged;
                case EventType.VideoUnitObjectDirectionChanged:
                    return QueryEventType.QueryEventType_ObjectDirectionChanged;

                // This catch-all branch covers any EventType member without a label above, and
                // also integer values cast to EventType that name no member. No exception is
                // thrown, so an unmapped kind is silently stored or queried as
                // QueryEventType_Invalid.
                default:
                    return QueryEventType.QueryEventType_Invalid;
            }
        }

        /// <summary>
        /// Maps a QueryEventType back to an EventType through a second hand-written switch that
        /// mirrors ToOmnicastEvent. It has one label per query kind that ToOmnicastEvent can
        /// return, other than QueryEventType_Invalid. An unlisted value gives default(EventType),
        /// the zero value of that enumeration, instead of a sentinel or an exception.
        /// </summary>
        public static EventType ToScEvent(QueryEventType omnicastEvent)
        {
            // Each label returns directly. The order of the labels follows the forward method so
            // the two tables can be checked against each other line by line.
            switch (omnicastEvent)
            {
                // Only one EventType can come back for motion. VideoUnitMotionStateOn and
                // VideoUnitMotionStateOff both arrive here as QueryEventType_Motion and leave as
                // VideoUnitMotion.
                case QueryEventType.QueryEventType_Motion:
                    return EventType.VideoUnitMotion;
                case QueryEventType.QueryEventType_LiveUserBookmark:
                    return EventType.LiveUserBookmark;
                case QueryEventType.QueryEventType_PlaybackUserBookmark:
                    return EventType.PlaybackUserBookmark;
                // The archiving start and stop pairs reverse the forward method exactly, with the
                // Stoped spelling of the EventType member names kept as it stands.
                case QueryEventType.QueryEventType_StartArchivingManual:
                    return EventType.ArchivingStartedManual;
                case QueryEventType.QueryEventType_StopArchivingManual:
                    return EventType.ArchivingStopedManual;
                case QueryEventType.QueryEventType_StartArchivingMotion:
                    return EventType.ArchivingStartedMotion;
                case QueryEventType.QueryEventType_StopArchivingMotion:
                    return EventType.ArchivingStopedMotion;
                case QueryEventType.QueryEventType_StartArchivingExternal:
                    return EventType.ArchivingStartedExternal;
                case QueryEventType.QueryEventType_StopArchivingExternal:
                    return EventType.ArchivingStopedExternal;
                case QueryEventType.QueryEventType_StartArchivingAlarm:
                    return EventType.ArchivingStartedAlarm;
                case QueryEventType.QueryEventType_StopArchivingAlarm:
                    return EventType.ArchivingStopedAlarm;
                case QueryEventType.QueryEventType_StartArchivingAutomatic:
                    return EventType.ArchivingStartedAutomatic;
                case QueryEventType.QueryEventType_StopArchivingAutomatic:
                    return EventType.ArchivingStopedAutomatic;
                // QueryEventType_Delete is the only query kind that becomes ArchivingDelete, so
                // delete events keep their identity in both directions.
                case QueryEventType.QueryEventType_Delete:
                    return EventType.ArchivingDelete;
                case QueryEventType.QueryEventType_UnitSignalLost:
                    return EventType.VideoUnitSignalLost;
                case QueryEventType.QueryEventType_UnitSignalRecovered:
                    return EventType.VideoUnitSignalRecovered;
                case QueryEventType.QueryEventType_CameraPtzActive:
                    return EventType.VideoUnitPTZActive;
                case QueryEventType.QueryEventType_CameraPtzStopped:
                    return EventType.VideoUnitPTZStopped;
                case QueryEventType.QueryEventType_CameraZoomActive:
                    return EventType.VideoUnitPTZZoomActive;
                case QueryEventType.QueryEventType_CameraZoomStopped:
                    return EventType.VideoUnitPTZZoomStopped;
                case QueryEventType.QueryEventType_CameraPtzLocked:
                    return EventType.VideoUnitPTZLocked;
                case QueryEventType.QueryEventType_UnitTransmissionLost:
                    return EventType.VideoUnitTransmissionLoss;
                case QueryEventType.QueryEventType_UnitRtpPacketLost:
                    return EventType.VideoUnitRtpPacketLoss;
                case QueryEventType.QueryEventType_ArchiverBackupStarted:
                    return EventType.ArchiverBackupStarted;
                case QueryEventType.QueryEventType_ArchiverBackupFailed:
                    return EventType.ArchiverBackupFailed;
                case QueryEventType.QueryEventType_ArchiverBackupSucceeded:
                    return EventType.ArchiverBackupSucceeded;
                case QueryEventType.QueryEventType_ArchiverProtectionThresholdExceeded:
                    return EventType.ArchiverProtectionThresholdExceeded;
                case QueryEventType.QueryEventType_ArchivingQueueFull:
                    return EventType.ArchivingQueueFull;
                // The Camera-prefixed query kind turns back into the VideoUnit member. The same
                // applies to the PTZ, zoom, tampering and block cases elsewhere in this switch.
                case QueryEventType.QueryEventType_CameraNotArchiving:
                    return EventType.VideoUnitNotArchiving;
                // The shorter query name becomes ArchiverLostConnection again. This undoes the
                // renaming done in ToOmnicastEvent.
                case QueryEventType.QueryEventType_ArchiverLost:
                    return EventType.ArchiverLostConnection;
                case QueryEventType.QueryEventType_ArchiverConnected:
                    return EventType.ArchiverConnected;
                case QueryEventType.QueryEventType_ArchiverCanWrite:
                    return EventType.ArchiverCanWrite;
                case QueryEventType.QueryEventType_ArchiverDatabaseLost:
                    return EventType.ArchiverDatabaseLost;
                case QueryEventType.QueryEventType_ArchiverDatabaseRecovered:
                    return EventType.ArchiverDatabaseRecovered;
                case QueryEventType.QueryEventType_ArchiverDiskChanged:
                    return EventType.ArchiverDiskChanged;
                case QueryEventType.QueryEventType_ArchiverDiskFull:
                    return EventType.ArchiverDiskFull;
                case QueryEventType.QueryEventType_ArchiverDiskLoad:
                    return EventType.ArchiverDiskLoad;
                case QueryEventType.QueryEventType_ArchiverInvalidCustomEncryption:
                    return EventType.ArchiverInvalidCustomEncryption;
                case QueryEventType.QueryEventType_ArchiverCantWrite:
                    return EventType.ArchiverCantWrite;
                case QueryEventType.QueryEventType_ArchiverCantWriteToSpecifiedDisk:
                    return EventType.ArchiverCantWriteToSpecifiedDisk;
                case QueryEventType.QueryEventType_ArchivingStopped:
                    return EventType.ArchivingStopped;
                // Reverses the path-length pair, giving back ArchiverDiskTooLongAbsolutePath.
                case QueryEventType.QueryEventType_ArchiverPathTooLong:
                    return EventType.ArchiverDiskTooLongAbsolutePath;
                case QueryEventType.QueryEventType_LicensePlateInSight:
                    return EventType.VideoUnitLicensePlateInSight;
                case QueryEventType.QueryEventType_LicensePlateOutOfSight:
                    return EventType.VideoUnitLicensePlateOutOfSight;
                case QueryEventType.QueryEventType_LicensePlateReading:
                    return EventType.VideoUnitLicensePlateReading;
                case QueryEventType.QueryEventType_ObjectConditionChange:
                    return EventType.VideoUnitObjectConditionChange;
                case QueryEventType.QueryEventType_ObjectCrossedLine:
                    return EventType.VideoUnitObjectCrossedLine;
                case QueryEventType.QueryEventType_ObjectEntered:
                    return EventType.VideoUnitObjectEntered;
                case QueryEventType.QueryEventType_ObjectExited:
                    return EventType.VideoUnitObjectExited;
                case QueryEventType.QueryEventType_ObjectFall:
                    return EventType.VideoUnitObjectFall;
                case QueryEventType.QueryEventType_ObjectFollowingRoute:
                    return EventType.VideoUnitObjectFollowingRoute;
                case QueryEventType.QueryEventType_ObjectInField:
                    return EventType.VideoUnitObjectInField;
                case QueryEventType.QueryEventType_ObjectLeft:
                    return EventType.VideoUnitObjectLeft;
                case QueryEventType.QueryEventType_ObjectLoitering:
                    return EventType.VideoUnitObjectLoitering;
                case QueryEventType.QueryEventType_ObjectMerged:
                    return EventType.VideoUnitObjectMerged;
                case QueryEventType.QueryEventType_ObjectRemoved:
                    return EventType.VideoUnitObjectRemoved;
                case QueryEventType.QueryEventType_ObjectRun:
                    return EventType.VideoUnitObjectRun;
                case QueryEventType.QueryEventType_ObjectSlide:
                    return EventType.VideoUnitObjectSlide;
                case QueryEventType.QueryEventType_ObjectSplit:
                    return EventType.VideoUnitObjectSplit;
                case QueryEventType.QueryEventType_ObjectStopped:
                    return EventType.VideoUnitObjectStopped;
                case QueryEventType.QueryEventType_Tailgating:
                    return EventType.VideoUnitTailgating;
                case QueryEventType.QueryEventType_CameraTampering:
                    return EventType.VideoUnitTampering;
                // Off becomes Disabled again, which undoes the forward pairing for the
                // tampering-disabled member.
                case QueryEventType.QueryEventType_CameraTamperingOff:
                    return EventType.VideoUnitTamperingDisabled;
                // QueryEventType_Undefined has an explicit label, so it returns VideoUnitUndefined
                // and never reaches the zero-value default below.
                case QueryEventType.QueryEventType_Undefined:
                    return EventType.VideoUnitUndefined;
                case QueryEventType.QueryEventType_AudioAlarm:
                    return EventType.VideoUnitAudioAlarm;
                case QueryEventType.QueryEventType_FaceDetected:
                    return EventType.VideoUnitFaceDetected;
                case QueryEventType.QueryEventType_CameraStartBlock:
                    return EventType.VideoUnitStartBlock;
                case QueryEventType.QueryEventType_CameraStopBlock:
                    return EventType.VideoUnitStopBlock;
                case QueryEventType.QueryEventType_DirectionAlarm:
                    return EventType.VideoUnitDirectionAlarm;
                // Adaptive motion has its own query kind, so it returns VideoUnitAdaptiveMotion
                // and is never merged into plain motion.
                case QueryEventType.QueryEventType_AdaptiveMotion:
                    return EventType.VideoUnitAdaptiveMotion;
                case QueryEventType.QueryEventType_ObjectCountReached:
                    return EventType.VideoUnitObjectCountReached;
                case QueryEventType.QueryEventType_CrowdDetected:
                    return EventType.VideoUnitCrowdDetected;
                case QueryEventType.QueryEventType_FaceRecognized:
                    return EventType.VideoUnitFaceRecognized;
                case QueryEventType.QueryEventType_ObjectDetected:
                    return EventType.VideoUnitObjectDetected;
                case QueryEventType.QueryEventType_HeatMapChanged:
                    return EventType.VideoUnitHeatMapChanged;
                case QueryEventType.QueryEventType_ObjectCountChanged:
                    return EventType.VideoUnitObjectCountChanged;
                case QueryEventType.QueryEventType_ObjectVelocityChanged:
                    return EventType.VideoUnitObjectVelocityChanged;
                // This is the last explicit pair. A new query kind added to the enumeration
                // without a label here falls through to the default branch.
                case QueryEventType.QueryEventType_ObjectDirectionChanged:
                    return EventType.VideoUnitObjectDirectionChanged;
                // QueryEventType_Invalid has no label and ends here, along with any undeclared
                // integer. Both give the zero-value EventType. For example, an EventType missing
                // from the forward switch goes out as QueryEventType_Invalid and comes back as
                // default(EventType), not as the original member.
                default:
                    return default(EventType);
            }
        }
    }
}
