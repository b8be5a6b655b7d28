/*
 * Maps a reader event to an access log entry. SetReaders resolves the reader from the interface
 * and address fields. ConvertToAccessLog then builds the entry from the message time, the unit,
 * that reader and the card number.
 */
using System.Linq;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>A card presented at a reader: kind 20 granted, 24 denied; "...;interface;reader;credential id".</summary>
    public class ReaderEventLogMessage : EventLogMessage, IAccessLogConvertible
    {
        public ReaderEventLogMessage(string[] fields)
            : base(fields)
        {
        }

        public ReaderDescriptor Reader { get; private set; }

        public long CardNumber => long.Parse(Fields[11]);

        public bool Granted => Fields[5] == "20";

        public override bool QualifiesAsOfflineLog => true;

        /// <summary>Finds the reader the event names among the unit's readers.</summary>
        public void SetReaders(ReaderDescriptor[] readers)
        {
            int interfaceId, address;
            // Reader stays unchanged when no readers are given, when the message is too short, or
            // when either field is not a number; if nothing matches, Reader becomes null.
            if (readers == null || Fields.Length < 11 || !int.TryParse(Fields[9], out interfaceId) || !int.TryParse(Fields[10], out address))
                return;
            Reader = readers.FirstOrDefault(r => r != null && r.InterfaceID == interfaceId && r.Address == address);
        }

        public OfflineLogEntry ConvertToAccessLog(ExtensionBase extension)
        {
            if (!extension.UnitGuid.HasValue)
                return null;
            // Any kind but 20 counts as denied and passes 2 instead of 1, and without a unit Guid
            // no entry is made; CardNumber throws if field 11 is missing or not a number.
            return new OfflineLogEntry.AccessEvent(MessageTime, extension.UnitGuid.Value, Granted ? 1 : 2, Reader?.UniqueID, CardNumber, Granted);
        }
    }
}
