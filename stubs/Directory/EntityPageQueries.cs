// Part of the Directory server stand-in: the entity page queries (040's cardholder, credential and visitor reports, the
// searches of 049 and 039), answered from the Directory file's entities as the Directory answers them from its database:
// the ids of the entities of the query's kinds that meet every criterion the caller set, in name order, the page asked.
// The file's entities carry no state flags (shared, deleted, ...) and its credentials no card format.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Directory.StandIn
{
    internal static class EntityPageQueries
    {
        /// <summary>The ids the query finds among the entities the user reaches (a null user: every entity).</summary>
        public static List<Guid> Run(DirectoryServer server, EntityPageQuery query, BOUser user)
        {
            if (query.StrictResults && string.IsNullOrEmpty(query.Name))
                return new List<Guid>();
            var found = Kinds(query).SelectMany(server.FindAll)
                .Where(e => (user == null || user.HasAccess(e.EntityGuid)) && Matches(server, query, e) && MatchesKind(server, query, e))
                .OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase).Select(e => e.EntityGuid);
            if (query.NameOrder == SortingOption.SortDescending)
                found = found.Reverse();
            // One more than the page tells the caller that a next page exists.
            if (query.Page > 0 && query.PageSize > 0)
                found = found.Skip((query.Page - 1) * query.PageSize).Take(query.PageSize + 1);
            int max = (query as CardholderPageQuery)?.MaxResultsCount ?? (query as CredentialPageQuery)?.MaxResultsCount ?? (query as VisitorPageQuery)?.MaxResultsCount ?? 0;
            return (max > 0 ? found.Take(max) : found).ToList();
        }

        /// <summary>The kinds searched; a cardholder query finds visitors too, unless it asks for cardholders only (or visitors only).</summary>
        private static IEnumerable<EntityType> Kinds(EntityPageQuery query)
        {
            var cardholders = query as CardholderPageQuery;
            if (cardholders == null)
                return query.EntityTypes.ToList();
            if (cardholders.VisitorsOnly == null)
                return new[] { EntityType.Cardholder, EntityType.Visitor };
            return new[] { cardholders.VisitorsOnly.Value ? EntityType.Visitor : EntityType.Cardholder };
        }

        /// <summary>The criteria every page query has.</summary>
        private static bool Matches(DirectoryServer server, EntityPageQuery query, BOEntity entity)
        {
            var partitions = Expand(server, query.Partition, query.ExpandPartitions);
            var excludedPartitions = Expand(server, query.ExcludedPartitions, query.ExpandPartitions);
            return (query.EntityGuids.Count == 0 || query.EntityGuids.Contains(entity.EntityGuid))
                && !query.ExcludedGuids.Contains(entity.EntityGuid)
                && Text(entity.Name, query.Name, query.NameSearchMode)
                && Text(entity.Description, query.Description, query.DescriptionSearchMode)
                && (partitions.Count == 0 || entity.Partitions.Any(partitions.Contains))
                && !entity.Partitions.Any(excludedPartitions.Contains)
                && (query.ExternalSystem == Guid.Empty || entity.Owners.MasterRole == query.ExternalSystem)
                && query.State.MustBeOn == States.None
                && query.CustomFields.All(f => Value(entity.GetCustomFieldValue(f.CustomField), f.Value, f.SearchMode));
        }

        /// <summary>The criteria of the cardholder, credential and visitor queries.</summary>
        private static bool MatchesKind(DirectoryServer server, EntityPageQuery query, BOEntity entity)
        {
            var cardholders = query as CardholderPageQuery;
            var cardholder = entity as BOCardholder;
            if (cardholders != null && cardholder != null)
            {
                var visitor = cardholder as BOVisitor;
                var credentials = cardholder.Credentials.Select(server.Find).OfType<BOCredential>().ToList();
                return Text(cardholder.FirstName, cardholders.FirstName, cardholders.FirstNameSearchMode)
                    && Text(cardholder.LastName, cardholders.LastName, cardholders.LastNameSearchMode)
                    && Text(cardholder.FirstName + " " + cardholder.LastName, cardholders.FullName, cardholders.FullNameSearchMode)
                    && Text(cardholder.EmailAddress, cardholders.Email, cardholders.EmailSearchMode)
                    && (string.IsNullOrEmpty(cardholders.CredentialName) || credentials.Any(c => Text(c.Name, cardholders.CredentialName, cardholders.CredentialNameSearchMode)))
                    && (cardholders.AccessStatus == null || cardholders.AccessStatus.Count == 0 || cardholders.AccessStatus.Contains(cardholder.AccessStatus))
                    && (cardholders.CredentialStatus == null || cardholders.CredentialStatus.Count == 0 || credentials.Any(c => cardholders.CredentialStatus.Contains(c.AccessStatus)))
                    && (cardholders.CredentialUniqueID.Count == 0 || credentials.Any(c => cardholders.CredentialUniqueID.Any(p => Like(c.UniqueID, p))))
                    && In(cardholder.CreationTime, cardholders.CreationTime)
                    && In(cardholder.ActivationDate, cardholders.ActivationDate)
                    && In(cardholder.ExpirationDate, cardholders.ExpirationDate)
                    && (cardholders.AssignedPicture == null || (cardholder.Picture != Guid.Empty) == cardholders.AssignedPicture)
                    && (cardholders.CardholderGroups == null || cardholders.CardholderGroups.Count == 0 || InGroups(server, cardholder.EntityGuid, cardholders.CardholderGroups))
                    && (cardholders.Escorts.Count == 0 || (visitor != null && cardholders.Escorts.Contains(visitor.Escort)))
                    && (cardholders.MandatoryEscort == null || (visitor != null && visitor.MandatoryEscort == cardholders.MandatoryEscort));
            }
            var credentialQuery = query as CredentialPageQuery;
            var credential = entity as BOCredential;
            if (credentialQuery != null && credential != null)
            {
                bool anyHolder = (credentialQuery.Cardholders == null || credentialQuery.Cardholders.Count == 0) && (credentialQuery.CardholderGroups == null || credentialQuery.CardholderGroups.Count == 0);
                return (credentialQuery.CredentialType == 0 || (int)credential.CredentialType == credentialQuery.CredentialType)
                    && (credentialQuery.AccessStatus == null || credentialQuery.AccessStatus.Count == 0 || credentialQuery.AccessStatus.Contains(credential.AccessStatus))
                    && In(credential.ExpirationDate, credentialQuery.ExpirationDate)
                    && (credentialQuery.Assigned == null || (credential.Cardholder != Guid.Empty) == credentialQuery.Assigned)
                    && (anyHolder || (credentialQuery.Cardholders != null && credentialQuery.Cardholders.Contains(credential.Cardholder))
                        || (credentialQuery.CardholderGroups != null && credential.Cardholder != Guid.Empty && InGroups(server, credential.Cardholder, credentialQuery.CardholderGroups)))
                    && (credentialQuery.UniqueID.Count == 0 || credentialQuery.UniqueID.Any(p => Like(credential.UniqueID, p)));
            }
            var visitors = query as VisitorPageQuery;
            var guest = entity as BOVisitor;
            if (visitors != null && guest != null)
            {
                return Text(guest.FirstName, visitors.FirstName, visitors.FirstNameSearchMode)
                    && Text(guest.LastName, visitors.LastName, visitors.LastNameSearchMode)
                    && In(guest.ActivationDate, visitors.ActivationDate)
                    && In(guest.ExpirationDate, visitors.ExpirationDate)
                    && (visitors.Escorts.Count == 0 || visitors.Escorts.Contains(guest.Escort))
                    && (visitors.MandatoryEscort == null || guest.MandatoryEscort == visitors.MandatoryEscort)
                    // Checked in until checked out; the file keeps no archived visitors.
                    && (visitors.VisitorState == VisitorState.NotSet
                        || (visitors.VisitorState == VisitorState.Checkin && guest.CheckinDate != DateTime.MinValue && guest.CheckoutDate == DateTime.MinValue)
                        || (visitors.VisitorState == VisitorState.Checkout && guest.CheckoutDate != DateTime.MinValue))
                    && visitors.CustomFieldValues.All(f => Value(guest.GetCustomFieldValue(f.CustomField), f.Value, f.SearchMode));
            }
            return cardholders == null && credentialQuery == null && visitors == null;
        }

        /// <summary>The partitions, with the partitions under them at every depth when asked.</summary>
        private static HashSet<Guid> Expand(DirectoryServer server, IEnumerable<Guid> partitions, bool expand)
        {
            var all = new HashSet<Guid>(partitions ?? Enumerable.Empty<Guid>());
            if (expand)
                foreach (var partition in all.ToList().Select(server.Find).Where(p => p != null))
                    partition.GetAllChildren(all);
            return all;
        }

        /// <summary>True when the cardholder is a member of one of the groups, at any depth.</summary>
        private static bool InGroups(DirectoryServer server, Guid cardholder, IEnumerable<Guid> groups)
        {
            var members = new HashSet<Guid>();
            foreach (var group in groups.Select(server.Find).Where(g => g != null))
                group.GetAllChildren(members);
            return members.Contains(cardholder);
        }

        /// <summary>True when no text is searched, or the value begins with, contains or is the text (without case).</summary>
        private static bool Text(string value, string searched, StringSearchMode mode)
        {
            if (string.IsNullOrEmpty(searched)) return true;
            value = value ?? string.Empty;
            switch (mode)
            {
                case StringSearchMode.Exact: return string.Equals(value, searched, StringComparison.CurrentCultureIgnoreCase);
                case StringSearchMode.Contains: return value.IndexOf(searched, StringComparison.CurrentCultureIgnoreCase) >= 0;
                default: return value.StartsWith(searched, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>A custom field value: texts as searched, other values equal.</summary>
        private static bool Value(object value, object searched, StringSearchMode mode)
        {
            return searched is string text ? Text(value as string, text, mode) : Equals(value, searched);
        }

        /// <summary>An SQL LIKE pattern (% any text, _ one character), without case.</summary>
        private static bool Like(string value, string pattern)
        {
            var regex = "^" + string.Concat(pattern.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()))) + "$";
            return value != null && Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>True when no range is set, or the date is in it; an unset bound does not bound it.</summary>
        private static bool In(DateTime value, DataRange<DateTime> range)
        {
            if (range == null || !range.IsSet) return true;
            bool afterLower = range.LowerBound == default(DateTime) || (range.LowerType == FieldRangeType.Exclusive ? value > range.LowerBound : value >= range.LowerBound);
            bool beforeUpper = range.UpperBound == default(DateTime) || (range.UpperType == FieldRangeType.Exclusive ? value < range.UpperBound : value <= range.UpperBound);
            return afterLower && beforeUpper;
        }
    }
}
