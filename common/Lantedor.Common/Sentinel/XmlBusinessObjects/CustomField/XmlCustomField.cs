using System;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField
{
    /// <summary>The custom field values of an entity as they are stored.</summary>
    public class XmlCustomField
    {
        /// <summary>One custom field value, keyed by the field's id and typed by its value type.</summary>
        public struct ColumnKeyPair
        {
            public ColumnKeyPair(Guid customFieldGuid, CustomFieldType customFieldType, object value) : this()
            {
                CustomFieldGuid = customFieldGuid;
                CustomFieldType = customFieldType;
                Value = value;
            }

            public Guid CustomFieldGuid { get; private set; }

            public CustomFieldType CustomFieldType { get; private set; }

            public object Value { get; private set; }
        }
    }
}
