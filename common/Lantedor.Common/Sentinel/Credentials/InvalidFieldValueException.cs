using System;

// Written from its callers (039's manual credential entry): a value typed for a card format's field that the field
// does not take (FormatFieldValue.FromString).
namespace Lantedor.Sentinel.Credentials
{
    public class InvalidFieldValueException : Exception
    {
        public InvalidFieldValueException(string fieldName, string value)
            : base(string.Format("'{0}' is no value of the field {1}.", value, fieldName))
        {
            FieldName = fieldName;
            Value = value;
        }

        public string FieldName { get; private set; }

        public string Value { get; private set; }
    }
}
