/*
 * Holds a Guid in a reference object so an iterator, which cannot take ref or out parameters, can
 * hand a GUID back to its caller.
 */
using System;

namespace SanyoUnitDriver
{
    public class GuidWrapper
    {
        Guid m_guid;

        public GuidWrapper()
        {
            m_guid = new Guid();
        }

        public Guid Guid
        {
            set
            {
                m_guid = value;
            }

            get
            {
                return m_guid;
            }
        }
    }
}
