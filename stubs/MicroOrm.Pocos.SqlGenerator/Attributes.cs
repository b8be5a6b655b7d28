// Stand-in for the MicroOrm.Pocos.SqlGenerator library, written from 046's callers (not from the
// library's code): the attributes that map a model onto its table.
using System;

namespace MicroOrm.Pocos.SqlGenerator.Attributes
{
    /// <summary>The table (on a class) or column (on a property) a model is stored as.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class StoredAsAttribute : Attribute
    {
        public StoredAsAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>A key column; with Identity the database generates its value on insert.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyPropertyAttribute : Attribute
    {
        public bool Identity { get; set; }
    }

    /// <summary>A property with no column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NonStoredAttribute : Attribute
    {
    }
}
