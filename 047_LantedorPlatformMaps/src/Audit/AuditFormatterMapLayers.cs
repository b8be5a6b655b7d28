/*
 * Turns a before/after pair of map layer lists into audit records about layer visibility, and
 * later turns those records back into a readable message. GetAuditData matches layers by Id and
 * yields at most two records, one for layers that became displayed and one for layers that became
 * hidden, each holding comma-joined Guids. Translate resolves those Guids to names through the
 * workspace's IMapService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Audit;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Windows.Data.Audit;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.XmlBusinessObjects.Map;

namespace Lantedor.Platform.Maps.Audit
{
    /// <summary>
    /// Manage field map layers
    /// </summary>
    public class AuditFormatterMapLayers : WorkspaceAuditFormatter
    {
        #region Methods

        /// <inheritdoc />
        public override IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute)
        {
            var oldItems = auditDataStorage.OldValue.Cast<LayerXml>().ToList();
            var newItems = auditDataStorage.NewValue.Cast<LayerXml>().ToList();
            var addedItems = new List<Guid>();
            var removedItems = new List<Guid>();

            // Only layers present in both lists are compared. Layers that were added, deleted or
            // left unchanged produce nothing, and an Id repeated in the old list is recorded
            // twice.
            foreach (var newItem in newItems)
            {
                /* Keep track of layers with modified visibility */
                addedItems.AddRange(oldItems.Where(oldItem => oldItem.IsDisplayed == false &&
                                                              newItem.IsDisplayed &&
                                                              newItem.Id == oldItem.Id).Select(oldItem => newItem.Id));

                removedItems.AddRange(oldItems.Where(oldItem => oldItem.IsDisplayed &&
                                                                newItem.IsDisplayed == false &&
                                                                newItem.Id == oldItem.Id).Select(oldItem => newItem.Id));

            }
            // Example: old A hidden and B shown, new A shown and B hidden, gives an Add record for
            // A and a Remove record for B.
            if (addedItems.Count > 0)
            {
                var auditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId);
                var audit = new AuditDataListItemAddition(auditDataStorage.EntityId, addedItems.StringJoin(","),
                    ListItemAdditionType.Add);
                auditData.ValueEx = AuditData.Serialize(audit);
                yield return auditData;
            }
            if (removedItems.Count > 0)
            {
                var auditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId);
                var audit = new AuditDataListItemAddition(auditDataStorage.EntityId, removedItems.StringJoin(","),
                    ListItemAdditionType.Remove);
                auditData.ValueEx = AuditData.Serialize(audit);
                yield return auditData;
            }
        }

        /// <inheritdoc />
        public override AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute)
        {
            var audit = AuditData.Deserialize<AuditDataListItemAddition>(auditData.ValueEx);
            var displayData = new AuditDataDisplay(auditData.EntityId, auditData.PropertyId);
            // ItemName holds the comma-joined Guids written by GetAuditData.
            var itemIds = audit.ItemName.Split(',');
            string layerNames = String.Empty;

            foreach (var guidString in itemIds)
            {
                Guid itemId;

                // Non-Guid tokens, a missing map service and layers the service no longer returns
                // are skipped silently, so only resolvable layers are named.
                if (Guid.TryParse(guidString, out itemId))
                {
                    var layers = Workspace.Services.Get<IMapService>();
                    var layer = layers?.GetLayers().FirstOrDefault(descriptor => descriptor.Id == itemId);

                    if (layer != null)
                    {
                        layerNames += layer.Name + ", ";
                    }
                }
            }
            // Any change type other than Add uses the second string.
            string messageFormat = audit.ChangeType == ListItemAdditionType.Add ? TLanguage.GetString(13143) : TLanguage.GetString(13144);

            // Each name carries a trailing ", ", so "Roads, Floors, " becomes "Roads, Floors". If
            // no name resolved, Message stays unset.
            if (layerNames.Length > 0)
            {
                displayData.Message = string.Format(messageFormat, layerNames.Remove(layerNames.Length - 2, 2));
            }

            return displayData;
        }

        #endregion
    }
}
