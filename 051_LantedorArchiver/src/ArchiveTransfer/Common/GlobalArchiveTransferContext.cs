/*
 * Holds process-wide static state for archive transfer. This covers the replaceable services
 * (importer builder, clock, status persistence), the agent identity and port settings, the cache
 * folder path read by TransferGroupCacheReader, and per-type counters that limit how many transfer
 * groups run at once. The static constructor creates the lock and then calls Reset, so defaults
 * are in place before any member is first used; Reset can be called again later. Each successful
 * AskForPermissionToStartGroup must be paired with exactly one ReleasePermissionToStartGroup of
 * the same type, and the counters change only under the shared lock. ToValidLocalRtspEndpoint
 * rewrites a stream URI so it points at the agent's local RTSP port.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Lantedor.Archiver.Entities;
using Lantedor.VideoSurveillance.Archiver.Common;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Contains mutable cross-cutting configuration for the application.
    /// </summary>
    public class GlobalArchiveTransferContext
    {
        public const int MinimumSequenceLengthInMilliseconds = 2000;
        public const int MillisecondsToIgnoreOverlap = 5000;
        public const int MillisecondsToIgnoreOverlapForDiscarding = 3000;

        /// <summary>
        /// Guards the five Active*Groups counters during the check-and-change in the Ask and
        /// Release methods.
        /// </summary>
        private static readonly object s_lock;
        private static ITransferStatusPersistence m_transferStatusPersistence;

        public static IArchiveImporterBuilder ArchiveImporterBuilder { get; set; }

        /// <summary>
        /// A swappable clock. Reset sets it to UtcNow, and any replacement, such as a fixed time,
        /// stays in force until the next Reset.
        /// </summary>
        public static Func<DateTime> Now { get; set; }

        public static ITransferStatusPersistence TransferStatusPersistence
        {
            get
            {
                return m_transferStatusPersistence;
            }
            // The context owns the persistence object. Replacing it with a different instance
            // disposes the old one, assigning the same instance again does nothing, and assigning
            // null, as Reset does, disposes the current one.
            set
            {
                if (m_transferStatusPersistence != null && !ReferenceEquals(m_transferStatusPersistence, value))
                {
                    m_transferStatusPersistence.Dispose();
                }

                m_transferStatusPersistence = value;
            }
        }

        public static string TransferGroupCachePath { get; set; }

        public static Guid AgentId { get; set; }

        public static int AgentRtspPort { get; set; }

        public static Guid RoleId { get; set; }

        public static bool IsPrimaryArchiver { get; set; }

        /// <summary>
        /// The counters have private setters and change only in Reset and in the Ask and Release
        /// methods below.
        /// </summary>
        public static int ActiveImportGroups { get; private set; }

        public static int ActiveRestoreGroups { get; private set; }

        public static int ActiveBackupGroups { get; private set; }

        public static int ActiveTransferGroups { get; private set; }

        public static int ActiveConsolidationGroups { get; private set; }

        public static bool CloseWithReadOnly { get; set; }

        static GlobalArchiveTransferContext()
        {
            // The lock must exist before Reset and before any Ask or Release call, so it is
            // created first. A static constructor runs once, before the first access to any static
            // member.
            s_lock = new object();

            // Reset context
            Reset();
        }

        public static void Reset()
        {
            ArchiveImporterBuilder = new ArchiveImporterBuilder();
            Now = () => DateTime.UtcNow;
            TransferStatusPersistence = null;
            ActiveImportGroups = 0;
            ActiveRestoreGroups = 0;
            TransferGroupCachePath = "";
            CloseWithReadOnly = false;
        }

        public static void Dispose()
        {
        }

        /// <summary>
        /// The limit check and the increment happen under one lock, so two threads cannot both take
        /// the last free slot. Example: if MaxSimultaneousRestoreGroups is 2 and 2 restore groups
        /// are active, this returns false and the counter stays 2; with 1 active, it returns true
        /// and the counter becomes 2.
        /// </summary>
        public static bool AskForPermissionToStartGroup(TransferGroup.Type groupeType)
        {
            lock (s_lock)
            {
                bool allowed;
                switch (groupeType)
                {
                    case TransferGroup.Type.RestoreArchives:
                        allowed = ActiveRestoreGroups < ArchiveTransferStaticConfiguration.Instance.MaxSimultaneousRestoreGroups;
                        if (allowed)
                        {
                            ActiveRestoreGroups++;
                        }
                        break;
                    case TransferGroup.Type.BackupArchives:
                        allowed = ActiveBackupGroups < ArchiveTransferStaticConfiguration.Instance.MaxSimultaneousBackupGroups;
                        if (allowed)
                        {
                            ActiveBackupGroups++;
                        }
                        break;
                    case TransferGroup.Type.ArchiveTransfer:
                        allowed = ActiveTransferGroups < ArchiveTransferStaticConfiguration.Instance.MaxSimultaneousArcTransferGroups;
                        if (allowed)
                        {
                            ActiveTransferGroups++;
                        }
                        break;
                    case TransferGroup.Type.ArchiveConsolidation:
                        allowed = ActiveConsolidationGroups < ArchiveTransferStaticConfiguration.Instance.MaxSimultaneousArcConsolidationGroups;
                        if (allowed)
                        {
                            ActiveConsolidationGroups++;
                        }
                        break;
                    // RestClient groups are counted against the import counter and the import
                    // limit.
                    case TransferGroup.Type.RestClient:
                        allowed = ActiveImportGroups < ArchiveTransferStaticConfiguration.Instance.MaxSimultaneousImportGroups;
                        if (allowed)
                        {
                            ActiveImportGroups++;
                        }
                        break;
                    // For an unlisted type, Debug.Fail reports it only in debug builds; the method
                    // then returns false without changing any counter.
                    default:
                        Debug.Fail("No semaphore for the archive transfer type: " + groupeType);
                        return false;
                }

                return allowed;
            }
        }

        /// <summary>
        /// Gives back one slot of the given type. A counter never goes below zero: a release while
        /// it is already 0 changes nothing and only triggers Debug.Fail.
        /// </summary>
        public static void ReleasePermissionToStartGroup(TransferGroup.Type groupeType)
        {
            lock (s_lock)
            {
                switch (groupeType)
                {
                    case TransferGroup.Type.RestoreArchives:
                        if (ActiveRestoreGroups > 0)
                        {
                            ActiveRestoreGroups--;
                        }
                        else
                        {
                            Debug.Fail("Restore transfer lock semaphore already at 0");
                        }
                        break;
                    case TransferGroup.Type.BackupArchives:
                        if (ActiveBackupGroups > 0)
                        {
                            ActiveBackupGroups--;
                        }
                        else
                        {
                            Debug.Fail("Backup transfer lock semaphore already at 0");
                        }
                        break;
                    case TransferGroup.Type.ArchiveTransfer:
                        if (ActiveTransferGroups > 0)
                        {
                            ActiveTransferGroups--;
                        }
                        else
                        {
                            Debug.Fail("Archive Transfer lock semaphore already at 0");
                        }
                        break;
                    case TransferGroup.Type.ArchiveConsolidation:
                        if (ActiveConsolidationGroups > 0)
                        {
                            ActiveConsolidationGroups--;
                        }
                        else
                        {
                            Debug.Fail("Archive Consolidation lock semaphore already at 0");
                        }
                        break;
                    case TransferGroup.Type.RestClient:
                        if (ActiveImportGroups > 0)
                        {
                            ActiveImportGroups--;
                        }
                        else
                        {
                            Debug.Fail("Import transfer lock semaphore already at 0");
                        }
                        break;
                    default:
                        Debug.Fail("No semaphore for the archive transfer type: " + groupeType);
                        break;
                }
            }
        }

        /// <summary>
        /// Converts a stream id to a valid local RTSP end point with the right port
        /// </summary>
        /// <param name="streamId"></param>
        /// <returns></returns>
        public static string ToValidLocalRtspEndpoint(string streamId)
        {
            // When no positive agent port is set, the stream id is returned unchanged, with no
            // regex or URI parsing.
            if (AgentRtspPort <= 0)
            {
                return streamId;
            }

            var regex = new Regex(@"otherEndPoints.*?(&|$)");

            streamId = regex.Replace(streamId, "");

            // Keeps the scheme, path and query, but points the host at the loopback address and
            // the port at AgentRtspPort. A string that is not an absolute URI makes the Uri
            // constructor throw, and the exception reaches the caller.
            return new UriBuilder(new Uri(streamId))
            {
                Host = "127.0.0.1",
                Port = AgentRtspPort,
            }.Uri.ToString();
        }
    }
}
