/*
 * Caches EEPROM values per interface id and address. On a miss it fills the cache from the unit
 * with message 0006, and on a change it writes through with message 0005. Every comparison against
 * wanted values goes through Read, so checking may itself query the unit. A successful write
 * stores the value in the cache and adds one to that address's write count. ClearAll and Dispose
 * empty the cache but keep the counts. One lock, on m_cache, guards both dictionaries, and calls
 * to the unit are made outside it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Eeprom
{
    /// <summary>
    /// The EEPROM settings of a unit's boards: read from the boards (message 0006, eight bytes at an
    /// address) and kept, written where the platform wants other values (message 0005), each write
    /// counted (an EEPROM wears out).
    /// </summary>
    public class EepromManager : IDisposable
    {
        private readonly ExtensionBase m_extension;
        private readonly List<InterfaceBoard> m_interfaces;
        private readonly bool m_isEdgeEvo;
        /// <summary>
        /// The key is (interface id, address), and the value is the last word read or written
        /// there.
        /// </summary>
        private readonly Dictionary<Tuple<int, ushort>, ushort> m_cache = new Dictionary<Tuple<int, ushort>, ushort>();
        /// <summary>
        /// Counts the writes this instance made and is never cleared.
        /// </summary>
        private readonly Dictionary<Tuple<int, ushort>, uint> m_writeCounts = new Dictionary<Tuple<int, ushort>, uint>();

        public EepromManager(ExtensionBase extension, List<InterfaceBoard> interfaces, bool isEdgeEvo)
        {
            m_extension = extension;
            m_interfaces = interfaces;
            m_isEdgeEvo = isEdgeEvo;
        }

        /// <summary>Sets the defaults the descriptor lacks: the values the boards hold now.</summary>
        public static void InitializeDefaultValuesIfNeeded(EepromManager manager, ConfigurationManagerBase configManager, Descriptor descriptor)
        {
            // Boards the descriptor already names keep its settings. Every other board gets the
            // values cached for it, and a board that was never read gives nothing.
            var wanted = descriptor.ConstructEepromDescriptor();
            foreach (var board in manager.m_interfaces)
            {
                if (wanted.Any(w => w.InterfaceID == board.InterfaceID))
                    continue;
                foreach (var entry in manager.m_cache.Where(c => c.Key.Item1 == board.InterfaceID).ToList())
                    descriptor.SetEEPROMSetting(board.BoardType, board.InterfaceID, entry.Key.Item2, entry.Value);
            }
        }

        /// <summary>The cached values become the descriptor's (what the boards hold).</summary>
        public void InitializeEepromCacheDescriptor(Descriptor descriptor)
        {
            lock (m_cache)
            {
                // Cached entries whose id is not in the board list are skipped.
                foreach (var entry in m_cache)
                {
                    var board = m_interfaces.FirstOrDefault(b => b.InterfaceID == entry.Key.Item1);
                    if (board != null)
                        descriptor.SetEEPROMSetting(board.BoardType, board.InterfaceID, entry.Key.Item2, entry.Value);
                }
            }
        }

        /// <summary>The setting at the address: a byte or a word, read from the board unless cached.</summary>
        public object Get(MemoryType memory, int interfaceId, bool isEdgeEvo, ushort address)
        {
            var value = Read(interfaceId, address);
            if (!value.HasValue)
                return null;
            // A value up to 255 comes back as a ByteSetting, and a larger one as a WordSetting.
            // For example, 200 gives a ByteSetting and 308 a WordSetting. A failed read gives
            // null.
            return value.Value <= byte.MaxValue ? (object)new ByteSetting((byte)value.Value) : new WordSetting(value.Value);
        }

        /// <summary>Whether any wanted value differs from what the boards hold.</summary>
        public bool IsAnyEepromValueChanged(List<Descriptor.EEPROMInterface> wanted)
        {
            // A failed read gives null, which differs from every value, so an unreadable address
            // counts as changed.
            return wanted.Any(w => w.Settings.Any(s => Read(w.InterfaceID, s.Key) != s.Value));
        }

        /// <summary>Writes to the board the wanted values it does not hold; false when a write failed.</summary>
        public bool Apply(InterfaceBoard board, List<Descriptor.EEPROMInterface> wanted)
        {
            var success = true;
            foreach (var eeprom in wanted.Where(w => w.InterfaceID == board.InterfaceID))
            {
                foreach (var setting in eeprom.Settings)
                {
                    // An unreadable address is written too. The &= operator evaluates every Write,
                    // so later settings are still attempted after a failure.
                    if (Read(board.InterfaceID, setting.Key) != setting.Value)
                        success &= Write(board.InterfaceID, setting.Key, setting.Value);
                }
            }
            return success;
        }

        /// <summary>Writes every wanted value, held or not (a new firmware may read them otherwise).</summary>
        public void PushAll(List<Descriptor.EEPROMInterface> wanted)
        {
            foreach (var eeprom in wanted)
            {
                foreach (var setting in eeprom.Settings)
                    Write(eeprom.InterfaceID, setting.Key, setting.Value);
            }
        }

        public uint GetEEPROMWriteCount(int interfaceId, ushort address)
        {
            uint count;
            // Zero for an address this instance has never written.
            lock (m_cache)
                return m_writeCounts.TryGetValue(Tuple.Create(interfaceId, address), out count) ? count : 0;
        }

        public void ClearAll()
        {
            lock (m_cache)
                m_cache.Clear();
        }

        public void ClearCachedEEPROMSettings(List<Descriptor.EEPROMInterface> eepromInterfaces)
        {
            foreach (var eeprom in eepromInterfaces)
            {
                foreach (var address in eeprom.Settings.Keys)
                    ClearCachedEEPROMSetting(eeprom.InterfaceType, eeprom.InterfaceID, address);
            }
        }

        public void ClearCachedEEPROMSetting(BoardType type, int interfaceId, ushort address)
        {
            lock (m_cache)
                m_cache.Remove(Tuple.Create(interfaceId, address));
        }

        public void Dispose()
        {
            ClearAll();
        }

        private ushort? Read(int interfaceId, ushort address)
        {
            var key = Tuple.Create(interfaceId, address);
            lock (m_cache)
            {
                ushort cached;
                if (m_cache.TryGetValue(key, out cached))
                    return cached;
            }
            // Null when no wrapper is available. The address goes as four upper-case hex digits.
            var response = m_extension.VertXWrapper?.Call("0006", interfaceId, (int)MemoryType.Eeprom, address.ToString("X4"), 8, "d");
            ulong bytes;
            // The second field is read as a 64-bit hex number, so it must hold all 16 digits for
            // the first byte to land in the top eight bits.
            if (response == null || !response.IsValid || response.Fields.Length < 2 || !ulong.TryParse(response.Fields[1], NumberStyles.HexNumber, null, out bytes))
                return null;
            // The first byte becomes the low byte and the second byte the high one, so
            // "3412000000000000" gives 0x1234.
            var value = (ushort)(bytes >> 56 | ((bytes >> 48) & 0xFF) << 8);
            // With a zero second byte the value is the first byte alone, so "C800000000000000"
            // gives 200.
            value = (bytes >> 48 & 0xFF) == 0 ? (ushort)(bytes >> 56) : value;
            lock (m_cache)
                m_cache[key] = value;
            return value;
        }

        private bool Write(int interfaceId, ushort address, ushort value)
        {
            // Address and value are each sent as four hex digits. A failed or absent reply leaves
            // the cache and the counts alone.
            var response = m_extension.VertXWrapper?.Call("0005", interfaceId, (int)MemoryType.Eeprom, address.ToString("X4"), value.ToString("X4"));
            if (response == null || !response.IsValid)
                return false;
            var key = Tuple.Create(interfaceId, address);
            lock (m_cache)
            {
                // Caching the written value lets the next Read skip the unit.
                m_cache[key] = value;
                uint count;
                // A missing count leaves zero, so the first write records one.
                m_writeCounts.TryGetValue(key, out count);
                m_writeCounts[key] = count + 1;
            }
            return true;
        }
    }
}
