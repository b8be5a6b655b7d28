/*
 * Carries one stream's transfer settings: camera, collection, owners, time zone, federation level,
 * retention and import mode. TransferGroupConfig.UpdateFrom creates and fills these objects. Its
 * token renewal strategy is not serialized and must be reassigned after deserialization.
 */
using Lantedor.Archiver.Entities;
using Lantedor.StreamManagement.Security;
using System;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    [Serializable]
    public class TransferStreamConfig : ITransferStreamConfig
    {
        [NonSerialized]
        private ITokenRenewalStrategyFactory m_strategy;

        public ImportStrategy ImportStrategy { get; set; }

        public Guid TransferId { get; set; }

        public Guid CameraId { get; set; }

        public string CameraName { get; set; }

        public string StreamId { get; set; }

        public Guid CollectionId { get; set; }

        public Guid TransferGuid { get; set; }

        public TimeZoneInfo Timezone { get; set; }

        public TransferGroup.StreamOwner[] Owners { get; set; }

        public bool IsFederated { get; set; }

        public byte FederatedUserSecurityLevel { get; set; }

        public int RetentionPeriod { get; set; }

        public ITokenRenewalStrategyFactory Strategy
        {
            get { return m_strategy; }
            set { m_strategy = value; }
        }

        /// <summary>
        /// RetentionPeriod starts at -1 and ImportStrategy at None. Strategy stays null until a
        /// renewal strategy is assigned.
        /// </summary>
        public TransferStreamConfig()
        {
            RetentionPeriod = -1;
            ImportStrategy = ImportStrategy.None;
            TransferGuid = Guid.Empty;
            CameraId = Guid.Empty;
            Strategy = null;
        }
    }
}
