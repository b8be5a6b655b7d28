/*
 * Extends result merging for credential rows. Once the base has merged a column, a credential id
 * column triggers a new access-status column that is filled from the credential entities. The ids
 * are collected first and loaded in batches, credentials and then their cardholders, so the
 * per-row lookups that follow read from entities already fetched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    /// Manage the result method.
    /// </summary>
    public class CredentialManagerReportResult : CredentialStatusReportResult
    {
        #region Private and overriden Methods

        /// <summary>
        /// Merges the result.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="dataColumn">The data column.</param>
        /// <returns></returns>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            bool result = base.MergeAssociatedColumns(dataTable, dataColumn);
            if (dataColumn.ColumnName == "CredentialGuid") {
                DataColumn accessStatusColumn = this.InsertColumn(dataTable, "CredentialAccessStatus", typeof(AccessStatus));
                List<Guid> credentialGuids = new List<Guid>();
                // Only cells holding a Guid are collected. DBNull or other values are skipped, so
                // rows without an id are left with an empty status.
                foreach (object row in dataTable.Rows) {
                    object value = ((DataRow)row)[dataColumn.Ordinal];
                    if (value is Guid) {
                        credentialGuids.Add((Guid)value);
                    }
                }
                // Credentials are prefetched with role and status before their Cardholder ids are
                // read. Cardholders equal to Guid.Empty are not collected, and the second batch
                // runs only when at least one cardholder was found.
                if (credentialGuids.Count > 0) {
                    PrefetchHelper.PrefetchEntitiesStandard(base.Proxy, credentialGuids, ValidFlags.Role | ValidFlags.Status);
                    List<Guid> cardholderGuids = new List<Guid>();
                    foreach (Guid guid in credentialGuids) {
                        IBOCredential credential = base.Proxy.EntityManager.GetEntity<IBOCredential>(guid);
                        if (credential != null && credential.Cardholder != Guid.Empty) {
                            cardholderGuids.Add(credential.Cardholder);
                        }
                    }
                    if (cardholderGuids.Count > 0) {
                        PrefetchHelper.PrefetchEntitiesStandard(base.Proxy, cardholderGuids, ValidFlags.Name | ValidFlags.State);
                    }
                }
                foreach (DataRow dataRow in dataTable.Rows) {
                    object cellValue = dataRow[dataColumn.Ordinal];
                    if (cellValue is Guid) {
                        Guid entityGuid = (Guid)cellValue;
                        IBOCredential credential = base.Proxy.EntityManager.GetEntity<IBOCredential>(entityGuid);
                        // A credential the entity manager cannot return leaves that row's status
                        // cell unset. The base result is returned unchanged, whatever this column
                        // adds.
                        if (credential != null) {
                            dataRow[accessStatusColumn.Ordinal] = credential.AccessStatus;
                        }
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
