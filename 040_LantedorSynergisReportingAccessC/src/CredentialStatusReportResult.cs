/*
 * Adds credential details to a credential status report table and resolves each credential's owner
 * role name. When the column being merged is the credential Guid column, it inserts five extra
 * columns. It then makes several passes over the rows. The first two passes prefetch the
 * credentials and then their cardholders, so later entity lookups can be served from that
 * prefetch. The third pass fills the per-row values and queues role and cardholder queries. The
 * last pass writes the role names. Both the credential column and the new cardholder Guid column
 * are then handed to the base merge. RenameColumn maps the generic Guid column name onto the
 * credential Guid column name, which is the name the merge step tests for.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.ResourcesWPF;

#endregion

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Class CredentialStatusReportResult.
    /// </summary>
    public class CredentialStatusReportResult : AccessStatusReportResultBase
    {
        /// <summary>
        /// Merges the associated columns.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns></returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            // The column name decides the path: only the credential Guid column gets the extra
            // work below.
            String columnName = dataColumn.ColumnName;

            // Any other column falls through to the plain base merge at the end of the method.
            if (columnName == CredentialStatusDataSet.CredentialGuidColumn.ColumnName)
            {
                // The five columns are inserted before the row count is checked, so they exist
                // even when the table is empty. The pin code column uses a literal name rather
                // than a dataset constant.
                DataColumn descriptionColumn = InsertColumn(dataTable, CredentialStatusDataSet.CredentialDescriptionColumn.ColumnName, typeof(String));
                DataColumn keypadValueColumn = InsertColumn(dataTable, "CredentialStatus_PinCode", typeof(String));
                DataColumn cardholderGuidColumn = InsertColumn(dataTable, CredentialStatusDataSet.CardholderGuidColumn.ColumnName, typeof(Guid));
                DataColumn externalSystemGuidColumn = InsertColumn(dataTable, CredentialStatusDataSet.ExternalSystemGuidColumn.ColumnName, typeof(Guid));
                DataColumn externalSystemNameColumn = InsertColumn(dataTable, CredentialStatusDataSet.ExternalSystemNameColumn.ColumnName, typeof(String));


                if (dataTable.Rows.Count > 0)
                {
                    // Prefetch credential entities and cache them.
                    List<Guid> credentialEntitiesToPrefetchGuids = new List<Guid>();
                    // First pass: collects every cell in the credential column that holds a Guid.
                    // DBNull or other values are skipped, so rows without a credential get no
                    // extra data anywhere below.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        object dataTableValue = row[dataColumn.Ordinal];
                        if (dataTableValue is Guid)
                        {
                            credentialEntitiesToPrefetchGuids.Add((Guid) dataTableValue);
                        }
                    }

                    if (credentialEntitiesToPrefetchGuids.Count > 0)
                    {
                        // The credentials are fetched with credential information flags before
                        // they are read. This happens only when at least one Guid was found.
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, credentialEntitiesToPrefetchGuids, EntityType.Credential, ValidFlags.CredentialInformation);
                    }

                    // Prefetch cardholders entities and cache them
                    List<Guid> cardholderToPrefetchGuids = new List<Guid>();
                    // Second pass: collects the cardholder Guid of each credential that resolves.
                    // Credentials for which GetEntity returns null are skipped here and in the
                    // third pass, which leaves their new cells empty.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        object dataTableValue = row[dataColumn.Ordinal];
                        if (dataTableValue is Guid)
                        {
                            // The Guid used for the lookup is the one ApplySecurity returns for
                            // the credential column, not the raw cell value. The third pass
                            // repeats this call so that both passes look up the same entity.
                            Guid credentialGuid = ApplySecurity(CredentialStatusDataSet.CredentialGuidColumn.ColumnName, (Guid) dataTableValue);
                            IBOCredential credential = Proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid);
                            if (credential != null)
                            {
                                cardholderToPrefetchGuids.Add(credential.Cardholder);
                            }
                        }
                    }

                    if (cardholderToPrefetchGuids.Count > 0)
                    {
                        // Cardholders are fetched with basic flags only, and no entity type is
                        // given, unlike the credential prefetch.
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, cardholderToPrefetchGuids, ValidFlags.Basic);
                    }

                    // Create one entity query for inserting the owner name and one for cardholder information
                    EntityGuidQuery entityGuidQuery = new EntityGuidQuery();

                    // Holds the MasterRole Guid of each credential owner, one entry per row.
                    // Duplicates are kept, so two credentials with the same owner add that role
                    // twice.
                    List<Guid> cardholderGuids = new List<Guid>();
                    // Collects cardholder or visitor Guids so they can be queried in one batch
                    // after all rows are filled.
                    EntityGuidQuery cardholderQuery = new EntityGuidQuery();
                    
                    // Third pass: writes the pin code, description, cardholder Guid and owner role
                    // Guid for each credential that resolves.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        object dataTableValue = row[dataColumn.Ordinal];
                        if (dataTableValue is Guid)
                        {
                            Guid credentialGuid = ApplySecurity(CredentialStatusDataSet.CredentialGuidColumn.ColumnName, (Guid) dataTableValue);
                            IBOCredential credential = Proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid);
                            if (credential != null)
                            {
                                // Pin code, shown only to users allowed to see advanced credential information
                                if (credential.CredentialType == CredentialType.Keypad)
                                {
                                    // The privilege is checked for the impersonated user when one
                                    // is set. Otherwise the connected user is checked.
                                    Guid userGuid = UserToImpersonate == Guid.Empty ? Proxy.CurrentUserGuid : UserToImpersonate;
                                    // The privilege is checked against this specific credential's
                                    // Guid, so the answer can differ from row to row.
                                    if (Proxy.SecurityManager.IsPrivilegeGranted((Guid) Privilege.ViewAdvancedCredentialInformation, userGuid, credentialGuid))
                                    {
                                        // If the credential body is not a TKeypad, the pin cell
                                        // stays empty even when the privilege is granted.
                                        TKeypad keypad = credential.Credential as TKeypad;
                                        if (keypad != null)
                                        {
                                            row[keypadValueColumn] = keypad.Code;
                                        }
                                    }
                                    else
                                    {
                                        // When the privilege is denied, a localized string from
                                        // resource 5890 is written in place of the code.
                                        row[keypadValueColumn] = TLanguage.GetString(5890);
                                    }
                                }

                                // Description
                                row[descriptionColumn.Ordinal] = credential.Description;

                                // Cardholder
                                Guid cardholderGuid = ApplySecurity(CredentialStatusDataSet.CardholderGuidColumn.ColumnName, credential.Cardholder);
                                // The cardholder Guid also goes through ApplySecurity before it is
                                // stored, and the stored value is what the base merge of this
                                // column later sees.
                                row[cardholderGuidColumn.Ordinal] = cardholderGuid;
                                
                                // Access Rights Grant source.
                                Guid ownerGuid = credential.Owners.MasterRole;
                                // The owner role Guid is stored in the external system Guid
                                // column. The last pass reads it back from there to look up the
                                // name, so the column must be filled first.
                                row[externalSystemGuidColumn] = credential.Owners.MasterRole;
                                if (ownerGuid != Guid.Empty)
                                {
                                    cardholderGuids.Add(ownerGuid);
                                }

                                // An empty cardholder Guid means no cardholder query is queued for
                                // this row.
                                if (cardholderGuid != Guid.Empty)
                                {
                                    // Choose the entity type for the query: if the Guid cannot be
                                    // obtained as an IBOVisitor, it is queried as a Cardholder;
                                    // otherwise as a Visitor.
                                    var cardholder = Proxy.EntityManager.GetEntity<IBOVisitor>(cardholderGuid);

                                    cardholderQuery.AddQuery(cardholderGuid, cardholder == null ?
                                        EntityType.Cardholder :
                                        EntityType.Visitor,
                                        ValidFlags.DisplayInEntityPicker | ValidFlags.ShowActivityReport | ValidFlags.IDCardReport | ValidFlags.DisplayInVisitorTrace);
                                }
                            }
                        }
                    }

                    // Each owner Guid becomes a role query entry. Duplicate Guids are passed
                    // through unchanged.
                    foreach (Guid roleGuid in cardholderGuids)
                    {
                        entityGuidQuery.AddQuery(roleGuid, EntityType.Role, ValidFlags.DisplayInEntityPicker);
                    }

                    
                    Dictionary<Guid, String> rolesGuidsWithNames = new Dictionary<Guid, String>();

                    // No query is run when no row had a non-empty owner Guid.
                    if (entityGuidQuery.QueryData.Count > 0)
                    {
                        var results = Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
                        // A failed query or null results leave the dictionary empty, so every
                        // external system name cell stays blank.
                        if (results.Successful && results.Results != null)
                        {
                            foreach (Guid queriedGuid in results.Results)
                            {
                                IBORole role = Proxy.EntityManager.GetEntity<IBORole>(queriedGuid);

                                if (role != null)
                                {
                                    // Indexer assignment is used so that a Guid appearing twice in
                                    // the results overwrites its entry instead of throwing.
                                    rolesGuidsWithNames[queriedGuid] = role.Name;
                                }
                            }
                        }
                    }

                    // Fourth pass: rows whose owner Guid was not stored, or whose role was not
                    // returned by the query, keep an empty name.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        object rawExternalSystem = row[externalSystemGuidColumn.Ordinal];
                        if (rawExternalSystem is Guid)
                        {
                            Guid externalSystemGuid = (Guid) rawExternalSystem;
                            String ownerName;
                            if (rolesGuidsWithNames.TryGetValue(externalSystemGuid, out ownerName))
                            {
                                row[externalSystemNameColumn.Ordinal] = ownerName;
                            }
                        }
                       
                    }

                    // Runs the batched cardholder and visitor query built in the third pass. This
                    // happens after the rows are filled, and the returned result is not read here.
                    Proxy.EntityManager.ExecuteEntityQuery(cardholderQuery);
                }

                // The credential column is merged by the base first. Its return value is
                // discarded, and the cardholder Guid column's merge result is what this method
                // returns.
                base.MergeAssociatedColumns(dataTable, dataColumn);
                return base.MergeAssociatedColumns(dataTable, cardholderGuidColumn);
            }

            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }

        /// <summary>
        /// Redirects the generic Guid column to the credential Guid column name.
        /// MergeAssociatedColumns only recognises the credential name, so that branch depends on
        /// this rename.
        /// </summary>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            #region Argument checks

            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }
            #endregion

            String columnName = dataColumn.ColumnName;
            // A dataColumn of null would throw here, since only dataTable is checked.
            if (columnName == AccessStatusDataSetBase.GuidColumn.ColumnName)
            {
                dataColumn.ColumnName = CredentialStatusDataSet.CredentialGuidColumn.ColumnName;
            }
            else
            {
                // Every other column keeps the base renaming.
                base.RenameColumn(dataTable, dataColumn);
            }
        }
    }
}
