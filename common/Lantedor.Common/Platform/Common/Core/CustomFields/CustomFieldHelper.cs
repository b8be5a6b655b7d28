// Written from their callers in 049 (search filters and search results).
using System;
using System.Collections.Generic;
using System.Globalization;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Common.Core.CustomFields
{
    /// <summary>Finds the custom fields of an entity type and reads their values.</summary>
    public static class CustomFieldHelper
    {
        /// <summary>The custom fields defined on the entity type.</summary>
        public static IList<ICustomField> GetRelatedCustomFields(IDatastoreProxy proxy, EntityType entityType)
        {
            return GetRelatedCustomFields(proxy, entityType, false, Guid.Empty);
        }

        /// <summary>
        /// The custom fields defined on the entity type; with <paramref name="checkUserAccess"/>, only those the
        /// user may read (a user that cannot be loaded sees none).
        /// </summary>
        public static IList<ICustomField> GetRelatedCustomFields(IDatastoreProxy proxy, EntityType entityType, bool checkUserAccess, Guid userGuid)
        {
            var result = new List<ICustomField>();
            if (proxy == null || proxy.EntityManager == null)
            {
                return result;
            }

            IBOSystemConfiguration configuration = proxy.EntityManager.SystemConfiguration;
            if (configuration == null || configuration.CustomFields == null)
            {
                return result;
            }

            IBOUser user = checkUserAccess ? proxy.EntityManager.GetEntity<IBOUser>(userGuid) : null;
            if (checkUserAccess && user == null)
            {
                return result;
            }

            foreach (ICustomField customField in configuration.CustomFields)
            {
                if (customField == null || customField.EntityType != entityType)
                {
                    continue;
                }

                if (user != null && !user.IsAdministrator && !user.HasAccess(customField.Guid))
                {
                    continue;
                }

                result.Add(customField);
            }

            return result;
        }

        /// <summary>
        /// Sets the entity's value of the custom field, converted to the type the field holds (a text, number, date,
        /// yes/no, entity id or picture bytes); an empty text clears the value. To be called between the entity's
        /// BeginEdit and EndEdit.
        /// </summary>
        public static void SetCustomFieldValue(Guid customFieldGuid, CustomFieldType customFieldType, IBOEntity entity, object value)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            entity.SetCustomFieldValue(customFieldGuid, ConvertValue(customFieldType, value));
        }

        /// <summary>The value as the type the custom field holds; null for no value.</summary>
        public static object ConvertValue(CustomFieldType customFieldType, object value)
        {
            var text = value as string;
            if (value == null || value is DBNull || (text != null && text.Length == 0))
            {
                return null;
            }

            CultureInfo culture = CultureInfo.InvariantCulture;
            switch (customFieldType)
            {
                case CustomFieldType.Text:
                    return Convert.ToString(value, culture);
                case CustomFieldType.Numeric:
                    return Convert.ToInt32(value, culture);
                case CustomFieldType.Decimal:
                    return Convert.ToDecimal(value, culture);
                case CustomFieldType.Date:
                    return Convert.ToDateTime(value, culture).Date;
                case CustomFieldType.DateTime:
                    return Convert.ToDateTime(value, culture);
                case CustomFieldType.Boolean:
                    return Convert.ToBoolean(value, culture);
                case CustomFieldType.EntityReference:
                    return value is Guid ? value : new Guid(Convert.ToString(value, culture));
                case CustomFieldType.Image:
                    return value is byte[] ? value : Convert.FromBase64String(Convert.ToString(value, culture));
                default:
                    return value;
            }
        }

        /// <summary>
        /// The entity's value of the custom field, or null. With <paramref name="queryIfMissing"/> the entity's custom
        /// fields are loaded from the Directory when the cache lacks them; with <paramref name="asText"/> the value is
        /// returned as its text.
        /// </summary>
        public static object GetCustomFieldValue(IDatastoreProxy proxy, ICustomField customField, Guid entityGuid, bool queryIfMissing, bool asText)
        {
            if (proxy == null || customField == null)
            {
                return null;
            }

            IBOEntity entity = queryIfMissing
                ? proxy.EntityManager.GetEntity<IBOEntity>(entityGuid, customField.EntityType, ValidFlags.ValidCustomFields)
                : proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            if (entity == null)
            {
                return null;
            }

            object value = entity.GetCustomFieldValue(customField.Guid);
            if (asText && value != null)
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            }

            return value;
        }

        /// <summary>The custom field of that id the system configuration defines, or null (039's credential enrolment).</summary>
        public static ICustomField GetCustomField(IDatastoreProxy proxy, Guid customFieldGuid)
        {
            IBOSystemConfiguration configuration = proxy == null || proxy.EntityManager == null ? null : proxy.EntityManager.SystemConfiguration;
            return configuration == null ? null : configuration.GetCustomField(customFieldGuid);
        }

        /// <summary>Sets the entity's value of the custom field (see the overload by id); a field that is not known sets nothing.</summary>
        public static void SetCustomFieldValue(ICustomField customField, IBOEntity entity, object value)
        {
            if (customField != null)
            {
                SetCustomFieldValue(customField.Guid, customField.ValueType, entity, value);
            }
        }
    }

    /// <summary>A custom field value in a result table, with the entity and field it belongs to.</summary>
    public class CustomFieldValueWrapper : IComparable
    {
        public CustomFieldValueWrapper(Guid entityGuid, Guid customFieldGuid, object value)
        {
            EntityGuid = entityGuid;
            CustomFieldGuid = customFieldGuid;
            Value = value;
        }

        public Guid EntityGuid { get; private set; }

        public Guid CustomFieldGuid { get; private set; }

        public object Value { get; private set; }

        /// <summary>Sorts by value, empty values first.</summary>
        public int CompareTo(object obj)
        {
            var other = obj as CustomFieldValueWrapper;
            object otherValue = other != null ? other.Value : obj;
            if (Value == null) return otherValue == null ? 0 : -1;
            if (otherValue == null) return 1;
            var comparable = Value as IComparable;
            if (comparable != null && Value.GetType() == otherValue.GetType())
            {
                return comparable.CompareTo(otherValue);
            }

            return string.Compare(ToString(), Convert.ToString(otherValue), StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return Value == null ? string.Empty : Convert.ToString(Value, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
