/*
 * Decides which data flags to load for each entity type and which new or modified entity types to
 * download in full. GetFlagsOfInterestBasedOnType first picks base flags from a fixed switch,
 * often with a richer set when the entity is assumed managed. It then ORs in any external flags
 * registered through AddFlagsOfInterest for that type. The external flags are kept in a shared
 * immutable dictionary that AddFlagsOfInterest only grows, by adding keys or setting more bits.
 */
using System;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Utils;
using Lantedor.Synergis.Common.Enumerations;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// Default data type and function for each entity
    /// </summary>
    public class DefaultEntityRequiredDataStrategy : IEntityRequiredDataStrategy, IEntityRequiredDataControl
    {
        /// <summary>
        /// Readers deref a snapshot of this dictionary, and writers replace the whole dictionary
        /// through Swap2 instead of mutating it. Because the dictionary is immutable, a snapshot
        /// never changes under a reader.
        /// </summary>
        private readonly Ref<ImmutableDictionary<EntityType, ValidFlags>> m_externalFlagsOfInterest;

        /// <summary>
        /// Create strategy
        /// </summary>
        public DefaultEntityRequiredDataStrategy()
        {
            // Starting empty means every lookup misses, so only the base flags are returned until
            // something is added.
            m_externalFlagsOfInterest = new Ref<ImmutableDictionary<EntityType, ValidFlags>>(ImmutableDictionary<EntityType, ValidFlags>.Empty);
        }

        /// <summary>
        /// Add the flags to the list of interest, the list is not flushed when new one is added
        /// </summary>
        /// <param name="flagsOfInterest">Flags of interest to add</param>
        /// <returns>True if there is update, false otherwise</returns>
        public bool AddFlagsOfInterest(IEnumerable<Tuple<EntityType, ValidFlags>> flagsOfInterest)
        {
            // The lambda pairs the dictionary it built (Item1) with the one it started from, x
            // (Item2), which the comparison below uses.
            var swapResult = m_externalFlagsOfInterest.Swap2(x =>
            {
                var interest = x.ToBuilder();
                var currentFlags = ValidFlags.None;
                foreach (var flagOfInterest in flagsOfInterest)
                {
                    // On a miss, TryGetValue sets currentFlags to the enum's default, so a new
                    // type stores only the supplied flags. For example, existing Cardholder=Basic
                    // plus (Cardholder, Members) gives Basic|Members.
                    x.TryGetValue(flagOfInterest.Item1, out currentFlags);
                    interest[flagOfInterest.Item1] = currentFlags | flagOfInterest.Item2;
                }

                return Tuple.Create(interest.ToImmutable(), x);
            });

            var from = new HashSet<EntityType>(swapResult.Item1.Keys);
            var to = new HashSet<EntityType>(swapResult.Item2.Keys);
            // This returns true when a type was added or a value changed. Adding flags that are
            // already present gives equal key sets and equal values, so it returns false. The
            // indexer on Item2 runs only after the key sets are known to be equal, so it cannot
            // miss.
            return !from.SetEquals(to) || swapResult.Item1.Any(kvp => swapResult.Item2[kvp.Key] != kvp.Value);
        }

        /// <summary>
        /// When receiving a notification of new entities or modified entities, should we download complete entitites
        /// </summary>
        /// <param name="entityType">Which entity type is interested into by this strategy for this datatype</param>
        /// <returns>Should it be downloaded</returns>
        public bool FetchNewEntitiesOfType(EntityType entityType)
        {
            // Only these seven types are downloaded in full when notified; every other type
            // returns false.
            switch (entityType)
            {
                case EntityType.Cardholder:
                case EntityType.Credential:
                case EntityType.AccessPoint:
                case EntityType.Area:
                case EntityType.Door:
                case EntityType.Elevator:
                case EntityType.Visitor:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get the data strategy for an entity type
        /// </summary>
        /// <param name="entityType">Type of entity to request</param>
        /// <param name="assumeManaged">The entity is managed by this role</param>
        /// <returns>Data required for this entity</returns>
        public ValidFlags GetFlagsOfInterestBasedOnType(EntityType entityType, bool assumeManaged)
        {
            // Managed variants ask for far more data. Unmanaged Cardholder, Visitor and Credential
            // get only Basic|ModificationTime, and an unmanaged AccessControlUnit gets only
            // ModificationTime, without even Basic.
            ValidFlags flags;
            switch (entityType)
            {
                case EntityType.CardholderGroup:
                    flags = ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.FetchedNumbers | ValidFlags.Schedules | ValidFlags.CustomFields | ValidFlags.Members | ValidFlags.AccessRights;
                    break;

                case EntityType.ThreatLevel:
                    flags = ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData | ValidFlags.CustomFields | ValidFlags.Members | ValidFlags.AccessRights;
                    break;

                case EntityType.Cardholder:
                case EntityType.Visitor:
                    flags = assumeManaged
                        ? ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.FetchedNumbers | ValidFlags.Schedules | ValidFlags.Members | ValidFlags.Groups | ValidFlags.AccessRights
                        : ValidFlags.Basic | ValidFlags.ModificationTime;
                    break;

                case EntityType.Credential:
                    flags = assumeManaged
                        ? ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.Members
                        : ValidFlags.Basic | ValidFlags.ModificationTime;
                    break;

                case EntityType.AccessRule:
                    flags = ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.FetchedNumbers | ValidFlags.Members | ValidFlags.Groups | ValidFlags.MigrationInformation;
                    break;

                case EntityType.AccessPoint:
                case EntityType.Door:
                case EntityType.Elevator:
                    flags = assumeManaged
                        ? ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData | ValidFlags.FetchedNumbers | ValidFlags.CustomFields | ValidFlags.Members | ValidFlags.Devices | ValidFlags.Settings | ValidFlags.AccessRights | ValidFlags.Events | ValidFlags.Configuration | ValidFlags.MigrationInformation | ValidFlags.Peripherals | ValidFlags.IPData | ValidFlags.Actions | ValidFlags.Security
                        : ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData | ValidFlags.IPData | ValidFlags.OfflinePolicyData;
                    break;

                case EntityType.Area:
                    flags = ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData | ValidFlags.FetchedNumbers | ValidFlags.CustomFields | ValidFlags.Members | ValidFlags.Devices | ValidFlags.Settings | ValidFlags.AccessRights | ValidFlags.Events | ValidFlags.Configuration | ValidFlags.MigrationInformation | ValidFlags.IPData | ValidFlags.Actions | ValidFlags.Security | ValidFlags.OfflinePolicyData;
                    break;

                case EntityType.Reader:
                    flags = ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData | ValidFlags.FetchedNumbers | ValidFlags.CustomFields | ValidFlags.Members | ValidFlags.Devices | ValidFlags.Configuration | ValidFlags.MigrationInformation | ValidFlags.Peripherals;
                    break;

                case EntityType.Schedule:
                    flags = ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.MigrationInformation;
                    break;

                case EntityType.AccessControlUnit:
                    flags = assumeManaged
                        ? ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData | ValidFlags.CustomFields | ValidFlags.Members | ValidFlags.Devices | ValidFlags.AccessRights | ValidFlags.MigrationInformation | ValidFlags.Security
                        : ValidFlags.ModificationTime;
                    break;

                case EntityType.CardFormat:
                    flags = ValidFlags.Basic | ValidFlags.ModificationTime | ValidFlags.ModificationData | ValidFlags.Members | ValidFlags.Groups | ValidFlags.Formats | ValidFlags.MigrationInformation;
                    break;

                case EntityType.Partition:
                    flags = ValidFlags.Basic | ValidFlags.ModificationData | ValidFlags.MigrationInformation;
                    break;

                // Types with no case of their own get Basic|MigrationInformation.
                default:
                    flags = ValidFlags.Basic | ValidFlags.MigrationInformation;
                    break;
            }

            // Every managed type gains OfflinePolicyData here, even when its case left it out. For
            // example, a managed Credential ends as
            // Basic|ModificationTime|Members|OfflinePolicyData.
            if (assumeManaged)
            {
                flags |= ValidFlags.OfflinePolicyData;
            }

            ValidFlags externalFlags;
            // External flags are ORed in last and regardless of assumeManaged, so they can only
            // add bits. For example, after adding (Schedule, Members), an unmanaged Schedule
            // yields Basic|ModificationTime|MigrationInformation|Members.
            if (m_externalFlagsOfInterest.deref().TryGetValue(entityType, out externalFlags))
            {
                return flags | externalFlags;
            }

            return flags;
        }
    }
}
