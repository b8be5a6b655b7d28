using System;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>The value of one custom field as an editor holds it; subclasses edit one value type each.</summary>
    public abstract class TypedFieldItemValueBase
    {
        private object m_value;

        protected TypedFieldItemValueBase(ICustomField customField)
        {
            Guard.ArgumentNotNull(customField, "customField");
            CustomFieldGuid = customField.Guid;
            CustomFieldType = customField.ValueType;
            Name = customField.Name;
        }

        public Guid CustomFieldGuid { get; private set; }

        public CustomFieldType CustomFieldType { get; private set; }

        public string Name { get; private set; }

        /// <summary>The value entered; null when the field is left empty.</summary>
        public object Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
            }
        }

        /// <summary>The value as shown in a summary; empty when there is none.</summary>
        public virtual string ValueAsText
        {
            get { return m_value == null ? string.Empty : m_value.ToString(); }
        }

        /// <summary>The value keyed by its custom field, as it is stored on the entity.</summary>
        public XmlCustomField.ColumnKeyPair ToColumnKeyPair()
        {
            return new XmlCustomField.ColumnKeyPair(CustomFieldGuid, CustomFieldType, Value);
        }

        /// <summary>True when the field must be given a value.</summary>
        public bool IsMandatory { get; set; }

        /// <summary>False when the field is mandatory and left empty (no value, or an empty or blank text).</summary>
        public virtual bool IsValueValid()
        {
            return !IsMandatory || !string.IsNullOrWhiteSpace(ValueAsText);
        }
    }

    /// <summary>A field item that keeps data taken from the entity besides its value (e.g. a picture's id).</summary>
    public interface ICustomFieldCachedData
    {
        /// <summary>Refreshes the kept data from the entity before the value is written to it.</summary>
        void UpdateExtraData(IBOEntity entity);
    }
}
