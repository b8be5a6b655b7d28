/*
 * Adds display columns to report tables that carry entity identifiers for cardholders,
 * credentials, a second credential, access control units or raw credential XML, and fills those
 * columns row by row from the datastore proxy. Each private handler is tagged with
 * MergeAssociatedColumns naming the source column it reads, and Load passes the class to
 * ReportMergingMethods.Discover. The cardholder, credential and unit handlers first collect
 * identifiers, load them in one batch, then read each entity again while filling rows. The unit
 * handler uses the password helpers at the end of the class and stores only a strength estimate,
 * never the password.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Sentinel.Common;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.Interfaces;
    using Lantedor.Sentinel.Common.Interfaces.Assurance;
    using Lantedor.Sentinel.Common.Interfaces.Cameras;
    using Lantedor.Sentinel.Common.Interfaces.Credentials;
    using Lantedor.Sentinel.Common.Interfaces.Directory;
    using Lantedor.Sentinel.Common.Interfaces.References;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Sentinel.Common.Interfaces.Selection;
    using Lantedor.Sentinel.Common.Interfaces.Views;
    using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
    using Lantedor.Sentinel.Common.Matrix;
    using Lantedor.Sentinel.Credentials;
    using Lantedor.Sentinel.Interfaces;
    using Lantedor.Sentinel.IPVideo;
    using Lantedor.Sentinel.Reporting.AuditTrails;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.AccessControlHelpers;
    using Lantedor.Synergis.Common.DataSet.Reports;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Windows.Data.Report;
    using Lantedor.Synergis.Windows.Data.Report.Columns;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Xml.Linq;
    using System.Security;
    using CardFormatProvider = Lantedor.Sentinel.Credentials.CardFormatProvider;
    public static class ReportInitializer
    {
        /// <summary>
        /// Adds name, contact, picture, validity and access status columns for the cardholder
        /// identifier in dataColumn. It works in two passes: the first builds one batched entity
        /// query, and the second reads the loaded entities and writes their values into each row.
        /// </summary>
        [MergeAssociatedColumns("CardholderGuid")]
        private static void OnMergeCardholder(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            // The columns are inserted before any row is read, and the returned DataColumn objects
            // are used as indexers below.
            var cardholderName = ReportMergingMethods.InsertColumn(dataTable, "CardholderName", typeof(string));
            var cardholderFirstName = ReportMergingMethods.InsertColumn(dataTable, "CardholderFirstName", typeof(string));
            var cardholderLastName = ReportMergingMethods.InsertColumn(dataTable, "CardholderLastName", typeof(string));
            var cardholderDescription = ReportMergingMethods.InsertColumn(dataTable, "Description", typeof(string));
            var cardholderEmail = ReportMergingMethods.InsertColumn(dataTable, "CardholderEmail", typeof(string));
            var cardholderPicture = ReportMergingMethods.InsertColumn(dataTable, "CardholderPicture", typeof(Guid));
            var cardholderPictureCacheGuid = ReportMergingMethods.InsertColumn(dataTable, "CardholderPictureCacheGuid", typeof(Guid));
            var cardholderActivationDate = ReportMergingMethods.InsertColumn(dataTable, "CardholderActivationDate", typeof(DateTime));
            var cardholderExpirationDate = ReportMergingMethods.InsertColumn(dataTable, "CardholderExpirationDate", typeof(DateTime));
            var cardholderAccessStatus = ReportMergingMethods.InsertColumn(dataTable, "AccessStatus", typeof(string));

            // The query's QueryData is keyed by identifier, so three rows naming the same
            // cardholder add only one entry.
            var entityQuery = new EntityGuidQuery();

            foreach (DataRow row in dataTable.Rows)
            {
                // DBNull or non-Guid cells, Guid.Empty and identifiers already queued are skipped.
                if ((row[dataColumn.Ordinal] is Guid cardholderGuid) && (cardholderGuid != Guid.Empty) && (!entityQuery.QueryData.ContainsKey(cardholderGuid)))
                {
                    var typedEntity = proxy.EntityManager.GetEntity<IBOEntity>(cardholderGuid, false);

                    // An identifier that does not resolve yet is queued as a Cardholder; an entity
                    // of any type other than Cardholder, CardholderGroup or Visitor is not queued.
                    if ((typedEntity == null) || (typedEntity.Type == EntityType.Cardholder) || (typedEntity.Type == EntityType.CardholderGroup) || (typedEntity.Type == EntityType.Visitor))
                    {
                        entityQuery.AddQuery(cardholderGuid, typedEntity == null ? EntityType.Cardholder : typedEntity.Type, ValidFlags.DetailedDataLoaded | ValidFlags.TimeProfileLoaded);
                    }
                }
            }

            // The query is sent only when at least one identifier was queued, so a table with no
            // usable identifiers makes no request.
            if (entityQuery.QueryData.Any())
            {
                proxy.EntityManager.EntityQuery(entityQuery);
            }

            foreach (DataRow row in dataTable.Rows)
            {
                if ((row[dataColumn.Ordinal] is Guid cardholderGuid) && (cardholderGuid != Guid.Empty))
                {
                    // Every row with a usable identifier gets Guid.Empty here, so only Cardholder
                    // rows below end up with a non-empty picture value.
                    row[cardholderPicture.Ordinal] = Guid.Empty;
                    var typedEntity = proxy.EntityManager.GetEntity<IBOEntity>(cardholderGuid, false);

                    // An identifier still unresolved after the query is looked up as a visitor. A
                    // CardholderGroup entity matches neither branch and keeps only the empty
                    // picture.
                    if ((typedEntity == null) || typedEntity.Type == EntityType.Visitor)
                    {
                        var visitor = proxy.VisitorManager.GetVisitor(cardholderGuid);

                        if (visitor != null)
                        {
                            row[cardholderName] = visitor.Name;
                            row[cardholderFirstName] = visitor.FirstName;
                            row[cardholderLastName] = visitor.LastName;
                            row[cardholderEmail] = visitor.EmailAddress;
                            row[cardholderActivationDate] = visitor.ActivationDate;
                            row[cardholderExpirationDate] = visitor.ExpirationDate;
                        }
                        else
                        {
                            // When no visitor is found, the same localized text goes into all
                            // three name columns and the other columns stay unset.
                            row[cardholderName] = TLanguage.GetString(1745);
                            row[cardholderFirstName] = TLanguage.GetString(1745);
                            row[cardholderLastName] = TLanguage.GetString(1745);
                        }
                    }
                    else if (typedEntity.Type == EntityType.Cardholder)
                    {
                        var cardholder = typedEntity as IBOCardholder;
                        row[cardholderName] = cardholder.Name;
                        row[cardholderFirstName] = cardholder.FirstName;
                        row[cardholderLastName] = cardholder.LastName;
                        row[cardholderDescription] = cardholder.Description;
                        row[cardholderEmail] = cardholder.EmailAddress;
                        row[cardholderActivationDate] = cardholder.ActivationDate;
                        row[cardholderExpirationDate] = cardholder.ExpirationDate;

                        // The picture column holds the cardholder's own identifier, while the
                        // cache column holds the value of cardholder.Picture.
                        row[cardholderPicture] = cardholderGuid;
                        row[cardholderPictureCacheGuid] = cardholder.Picture;

                        // A status without a case here, such as Expired, which the credential
                        // handler does map, leaves AccessStatus unset for the row.
                        switch (cardholder.AccessStatus)
                        {
                            case AccessStatus.AccessGranted:
                                row[cardholderAccessStatus] = TLanguage.GetString(833);
                                break;
                            case AccessStatus.AccessDenied:
                                row[cardholderAccessStatus] = TLanguage.GetString(475);
                                break;
                            case AccessStatus.NotActivated:
                                row[cardholderAccessStatus] = TLanguage.GetString(476);
                                break;
                            case AccessStatus.NotYetActivated:
                                row[cardholderAccessStatus] = TLanguage.GetString(477);
                                break;
                            case AccessStatus.Blocked:
                                row[cardholderAccessStatus] = TLanguage.GetString(834);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills credential details, the owning cardholder's name and a status text for each
        /// credential identifier. It prefetches the credentials first, then the cardholders those
        /// credentials reference, so the final pass reads both from the entity manager.
        /// </summary>
        [MergeAssociatedColumns("CredentialGuid")]
        private static void OnMergeCredential(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            var credentialName = ReportMergingMethods.InsertColumn(dataTable, "CredentialName", typeof(string));
            var credentialFormat = ReportMergingMethods.InsertColumn(dataTable, "CredentialFormat", typeof(string));
            var credentialCode = ReportMergingMethods.InsertColumn(dataTable, "CredentialCode", typeof(string));
            var credentialActivationDate = ReportMergingMethods.InsertColumn(dataTable, "CredentialActivationDate", typeof(DateTime));
            var credentialExpirationDate = ReportMergingMethods.InsertColumn(dataTable, "CredentialExpirationDate", typeof(DateTime));
            var cardholderName = ReportMergingMethods.InsertColumn(dataTable, "CardholderName", typeof(string));
            var credentialDescription = ReportMergingMethods.InsertColumn(dataTable, "Description", typeof(string));

            var credentialStatus = ReportMergingMethods.InsertColumn(dataTable, "CredentialStatus", typeof(string));

            // Unlike the cardholder handler, these lists are not de-duplicated and Guid.Empty is
            // not filtered out, so repeated identifiers are passed to the prefetch as they appear.
            List<Guid> credentials = new();
            List<Guid> cardholders = new();

            foreach (DataRow row in dataTable.Rows)
            {
                var value = row[dataColumn.Ordinal];
                if (value is Guid credentialGuid)
                {
                    var typedEntity = proxy.EntityManager.GetEntity<IBOEntity>(credentialGuid, false);
                    // Identifiers that do not resolve yet are kept for the prefetch; ones
                    // resolving to a non-credential entity are dropped.
                    if (typedEntity is null || typedEntity is IBOCredential)
                    {
                        credentials.Add(credentialGuid);
                    }
                }
            }

            if (credentials.Count > 0)
            {
                proxy.PrefetchEntitiesStandard(credentials, EntityType.Credential, ValidFlags.CredentialLoaded);
            }

            // This loop runs after the credential prefetch, so Cardholder is read from the
            // credential entities that were just fetched.
            foreach (var credentialGuid in credentials)
            {
                var entity = proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid, false);
                if (entity is not null)
                {
                    if (entity.Cardholder != Guid.Empty)
                    {
                        cardholders.Add(entity.Cardholder);
                    }
                }
            }

            if (cardholders.Count > 0)
            {
                // Cardholders are prefetched with the same flags OnMergeCardholder requests,
                // before the fill pass reads their names.
                proxy.PrefetchEntitiesStandard(cardholders, ValidFlags.DetailedDataLoaded | ValidFlags.TimeProfileLoaded);
            }

            foreach (DataRow row in dataTable.Rows)
            {
                var value = row[dataColumn.Ordinal];
                if (value is Guid credentialGuid)
                {
                    var entity = proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid, false);
                    if (entity != null)
                    {
                        row[credentialName] = entity.Name;
                        row[credentialDescription] = entity.Description;
                        row[credentialActivationDate] = entity.ActivationDate;
                        row[credentialExpirationDate] = entity.ExpirationDate;

                        // CardholderName stays unset when the credential has no cardholder or the
                        // cardholder still does not resolve.
                        if (entity.Cardholder != Guid.Empty)
                        {
                            var boCardholder = proxy.EntityManager.GetEntity<IBOCardholder>(entity.Cardholder, false);
                            if (boCardholder is not null)
                            {
                                row[cardholderName] = boCardholder.Name;
                            }
                        }

                        // Format and code are written only when the credential carries a
                        // Credential payload; otherwise both cells stay empty.
                        if (entity.Credential != null)
                        {
                            row[credentialFormat] = TCredentialUtils.GetCredentialFormatName(entity.Credential, CardFormatProvider.Instance);
                            row[credentialCode] = TCredentialUtils.GetCredentialCodeName(entity.Credential, CardFormatProvider.Instance);
                        }

                        // Statuses without a case leave CredentialStatus unset; the Granted and
                        // Blocked texts use different resource ids from those in the cardholder
                        // handler.
                        switch (entity.AccessStatus)
                        {
                            case AccessStatus.AccessGranted:
                                row[credentialStatus] = TLanguage.GetString(473);
                                break;
                            case AccessStatus.AccessDenied:
                                row[credentialStatus] = TLanguage.GetString(475);
                                break;
                            case AccessStatus.NotActivated:
                                row[credentialStatus] = TLanguage.GetString(476);
                                break;
                            case AccessStatus.NotYetActivated:
                                row[credentialStatus] = TLanguage.GetString(477);
                                break;
                            case AccessStatus.Blocked:
                                row[credentialStatus] = TLanguage.GetString(474);
                                break;
                            case AccessStatus.Expired:
                                row[credentialStatus] = TLanguage.GetString(8580);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a second credential column with its own suffixed output columns, so both
        /// credentials can be shown side by side in one row. There is no batching here: each row
        /// calls GetEntity with only the identifier.
        /// </summary>
        [MergeAssociatedColumns("CredentialGuid2")]
        private static void OnMergeCredential2(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            var credentialName = ReportMergingMethods.InsertColumn(dataTable, "CredentialName2", typeof(string));
            var credentialFormat = ReportMergingMethods.InsertColumn(dataTable, "CredentialFormat2", typeof(string));
            var credentialCode = ReportMergingMethods.InsertColumn(dataTable, "CredentialCode2", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                var value = row[dataColumn.Ordinal];
                if (value is Guid credentialGuid)
                {
                    var entity = proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid);
                    if (entity != null)
                    {
                        row[credentialName] = entity.Name;
                        if (entity.Credential != null)
                        {
                            row[credentialFormat] = TCredentialUtils.GetCredentialFormatName(entity.Credential, CardFormatProvider.Instance);
                            row[credentialCode] = TCredentialUtils.GetCredentialCodeName(entity.Credential, CardFormatProvider.Instance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds unit identity, network, firmware, time zone, owner, user name, password strength
        /// and secure mode columns for each access control unit identifier. Units are prefetched
        /// with ConfigLoaded before the fill pass.
        /// </summary>
        [MergeAssociatedColumns("UnitGuid")]
        private static void OnMergeUnit(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            var unitName = ReportMergingMethods.InsertColumn(dataTable, "UnitName", typeof(string));
            var unitManufacturer = ReportMergingMethods.InsertColumn(dataTable, "UnitManufacturer", typeof(string));
            var unitModel = ReportMergingMethods.InsertColumn(dataTable, "UnitModel", typeof(string));
            var unitTypeName = ReportMergingMethods.InsertColumn(dataTable, "UnitTypeName", typeof(UnitType));
            var unitIPAddress = ReportMergingMethods.InsertColumn(dataTable, "UnitIpAddress", typeof(string));
            var roleCurrentServer = ReportMergingMethods.InsertColumn(dataTable, "RoleCurrentServer", typeof(Guid));
            var unitFirmwareVersion = ReportMergingMethods.InsertColumn(dataTable, "UnitFirmwareVersion", typeof(string));
            var unitPhysicalAddress = ReportMergingMethods.InsertColumn(dataTable, "UnitPhysicalAddress", typeof(string));
            var unitTimeZone = ReportMergingMethods.InsertColumn(dataTable, "UnitTimeZone", typeof(TimeZoneInfo));
            var unitTimeZoneName = ReportMergingMethods.InsertColumn(dataTable, "UnitTimeZoneName", typeof(string));
            var userName = ReportMergingMethods.InsertColumn(dataTable, "UserName", typeof(string));
            var password = ReportMergingMethods.InsertColumn(dataTable, "Password", typeof(Lantedor.Security.PasswordStrengthEstimation.PasswordStrength));
            var secureMode = ReportMergingMethods.InsertColumn(dataTable, "UnitSecureMode", typeof(bool));

            // Checked once so every row can copy SourceTimeZone into UnitTimeZoneName when that
            // column exists.
            var hasSourceTimeZone = dataTable.Columns.Contains("SourceTimeZone");

            // Keeps identifiers that resolve to an access control unit right now; this calls
            // GetEntity once per row, duplicates included, and duplicates stay in the list.
            var unitGuids = dataTable.Rows.Cast<DataRow>()
                .Select(row => row[dataColumn.Ordinal])
                .OfType<Guid>()
                .Select(unitGuid => new { unitGuid, accessControlUnit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitGuid) })
                .Where(e => e.accessControlUnit != null)
                .Select(e => e.unitGuid)
                .ToList();

            if (unitGuids.Any())
            {
                proxy.PrefetchEntitiesStandard(unitGuids, EntityType.AccessControlUnit, ValidFlags.ConfigLoaded);
            }

            foreach (DataRow row in dataTable.Rows)
            {
                // When UnitTimeZoneName is null, empty or whitespace, it falls back to the row's
                // SourceTimeZone; a resolved unit with a time zone overwrites it further down.
                if (hasSourceTimeZone && string.IsNullOrWhiteSpace(row[unitTimeZoneName.Ordinal] as string))
                {
                    row[unitTimeZoneName.Ordinal] = row["SourceTimeZone"];
                }

                var value = row[dataColumn.Ordinal];
                if (value is Guid unitGuid)
                {
                    var unit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitGuid);
                    if (unit != null)
                    {
                        row[unitName] = unit.Name;
                        row[unitManufacturer] = unit.Manufacturer;
                        row[unitModel] = unit.Model;
                        row[unitIPAddress] = unit.IPAddress;
                        row[unitFirmwareVersion] = unit.FirmwareVersion;
                        // Colons in the serial number become dashes, so "00:1A:2B" is stored as
                        // "00-1A-2B".
                        row[unitPhysicalAddress] = unit.SerialNumber.Replace(':', '-');
                        row[unitTimeZone] = unit.TimeZone;
                        // Every unit that resolves here is typed as Hardware.
                        row[unitTypeName] = UnitType.Hardware;
                        // Only extension type 3 consults the extension XML; a null answer (no XML,
                        // or no SecureMode element) counts as false, as does any other extension
                        // type.
                        row[secureMode] = unit.ExtensionType == 3
                            ? IsHidUnitInSecureMode(unit) ?? false
                            : false;

                        // The owning role is written only when the unit has owners and a non-empty
                        // master role; otherwise the cell stays unset.
                        if (unit.Owners.Count > 0 && unit.Owners.MasterRole != Guid.Empty)
                        {
                            row[roleCurrentServer] = unit.Owners.MasterRole;
                        }

                        // Any exception while reading Username is swallowed, so the cell stays
                        // unset and the remaining columns of the row are still filled.
                        try
                        {
                            row[userName] = unit.Username;
                        }
                        catch
                        {
                        }

                        // The password is resolved only when the report requests the Password
                        // field, and only its estimated strength is stored; a null password is
                        // estimated as an empty string.
                        if (report.Fields.Contains("Password"))
                        {
                            string result = GetAccessControlUnitPassword(unit);
                            row[password] = Lantedor.Security.PasswordStrengthEstimation.PasswordStrengthEstimator.GetPasswordStrength(result ?? string.Empty);
                        }

                        var timeZone = unit.TimeZone;
                        if (timeZone != null)
                        {
                            row[unitTimeZoneName.Ordinal] = timeZone.DisplayName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the credential XML held in each string cell and adds its format and code; cells
        /// that are not strings, or XML that builds no credential, leave both columns empty.
        /// </summary>
        [MergeAssociatedColumns("XmlData")]
        private static void OnMergeXmlData(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            var credentialFormat = ReportMergingMethods.InsertColumn(dataTable, "CredentialFormat", typeof(string));
            var credentialCode = ReportMergingMethods.InsertColumn(dataTable, "CredentialCode", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                var value = row[dataColumn.Ordinal];
                if (value is string)
                {
                    var credential = TCredentialUtils.BuildFromXml((string)value, CredentialType.Undefined);
                    if (credential != null)
                    {
                        row[credentialFormat] = TCredentialUtils.GetCredentialFormatName(credential, CardFormatProvider.Instance);
                        row[credentialCode] = TCredentialUtils.GetCredentialCodeName(credential, CardFormatProvider.Instance);
                    }
                }
            }
        }

        /// <summary>
        /// Passes this class's type to ReportMergingMethods.Discover; the handlers above are
        /// private and each is tagged with the source column it merges.
        /// </summary>
        public static void Load()
        {
            ReportMergingMethods.Discover(typeof(ReportInitializer));
        }

        /// <summary>
        /// Returns a tri-state: null when the unit has no extension XML or no SecureMode element
        /// under a Unit element, otherwise the parsed value of the first such element. For example,
        /// an element containing "true" gives true; bool.Parse ignores letter case and fails on any
        /// other text.
        /// </summary>
        private static bool? IsHidUnitInSecureMode(IBOAccessControlUnit boUnit)
        {
            if (string.IsNullOrEmpty(boUnit.SpecificExtensionXml))
            {
                return null;
            }

            var secureMode = System.Xml.Linq.XDocument.Parse(boUnit.SpecificExtensionXml)
                .Descendants().Where(e => e.Name == "Unit")
                .Descendants().Where(e => e.Name == "SecureMode")
                .Select(node => node.Value)
                .FirstOrDefault();

            return secureMode is not null ? bool.Parse(secureMode) : null;
        }

        /// <summary>
        /// In secure mode, the password comes from the WebAdminPassword of a descriptor built over
        /// the extension XML. When secure mode is false or unknown, the unit's Password
        /// SecureString is converted to a string, and null is returned when it is absent.
        /// </summary>
        private static string GetHidUnitPassword(IBOAccessControlUnit boUnit)
        {
            var isInSecureMode = IsHidUnitInSecureMode(boUnit);
            if (isInSecureMode.GetValueOrDefault())
            {
                var descriptor = new Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors.Descriptor() { XmlData = boUnit.SpecificExtensionXml };
                return descriptor.WebAdminPassword;
            }
            else
            {
                var password = boUnit.Password;
                return password == null ? null : Lantedor.SecureStringUtilities.ToUnsecureString(password);
            }
        }

        /// <summary>
        /// Extension type 3 takes the secure-mode-aware path in GetHidUnitPassword; every other
        /// type converts the unit's Password directly, returning null when it is absent.
        /// </summary>
        private static string GetAccessControlUnitPassword(IBOAccessControlUnit boUnit)
        {
            if (boUnit.ExtensionType == 3)
            {
                return GetHidUnitPassword(boUnit);
            }
            else
            {
                var password = boUnit.Password;
                return password == null ? null : Lantedor.SecureStringUtilities.ToUnsecureString(password);
            }
        }        
    }
}
