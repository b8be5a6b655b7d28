// Written from their callers in 049 (search provider, search dialogs) and 050 (fields).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>Access check applied to the values shown in a field.</summary>
    public enum FieldSecurity
    {
        /// <summary>The values are shown as they are.</summary>
        None = 0,
        /// <summary>A value naming an entity is shown only when the user may read that entity.</summary>
        Read,
        // Named by 040 (the report tasks).
        Hidden,
        Private,
        RealOnly,
        VisitorPII,
    }

    /// <summary>A column of a report or search result.</summary>
    public interface IField
    {
        /// <summary>The column name in the result table.</summary>
        string Name { get; }

        /// <summary>The header text.</summary>
        string Title { get; }

        /// <summary>The type of the column's values.</summary>
        Type Type { get; }

        /// <summary>False for a field the user cannot show (an internal id column).</summary>
        bool IsDisplayable { get; }

        bool IsVisible { get; set; }

        FieldSecurity Security { get; }
    }

    /// <summary>The ordered fields of a report or search result, found by index or by name.</summary>
    public interface IFieldCollection : IList<IField>
    {
        /// <summary>The field with this name, or null.</summary>
        IField this[string name] { get; }

        bool Contains(string name);

        /// <summary>Takes the order and visibility of the given fields (an edited copy of this collection).</summary>
        void Synchronize(IEnumerable<IField> fields);
    }
}
