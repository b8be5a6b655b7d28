// Written from its caller (AlarmItem.ToFields): one named value of an event.
using System;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Common.Interfaces.Fields
{
    public class EventField : IField
    {
        public EventField(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Title => Name;

        public Type Type => Value?.GetType() ?? typeof(object);

        public bool IsDisplayable => true;

        public bool IsVisible { get; set; } = true;

        public FieldSecurity Security => default(FieldSecurity);

        public object Value { get; }
    }
}
