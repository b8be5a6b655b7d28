/*
 * Base for request messages sent as HTTP POST: it carries the body bytes in ContentData and a
 * ContentType of "application/text" unless a subclass overrides it.
 */
using UnitDriverCommon;

namespace UnitDriverBase
{
    public abstract class HttpPostRequestMsg : RequestMsg, IHttpPostRequestMsg
    {
        public virtual string ContentType
        {
            get { return "application/text"; }
        }

        private byte[] m_Data;
        public byte[] ContentData
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
    }
}
