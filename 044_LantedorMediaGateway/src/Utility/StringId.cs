/*
 * Wraps a string in a struct tagged by an otherwise unused type argument, so ids of different
 * kinds, such as StringId<SessionId> and StringId<ExportId>, cannot be mixed without an explicit
 * cast, while conversion back to string is implicit.
 */
using System;

namespace Lantedor.Media.Gateway.Utility
{
    public struct StringId<T>
    {
        private readonly string m_value;

        public StringId(String value)
        {
            m_value = value;
        }

        public override string ToString()
        {
            return m_value;
        }

        public static implicit operator String(StringId<T> id)
        {
            return id.m_value;
        }

        public static explicit operator StringId<T>(string value)
        {
            return new StringId<T>(value);
        }
    }

    public class SessionId
    {
    }

    public class ExportId
    {

    }

}
