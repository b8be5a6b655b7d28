/*
 * Extends the HTTP response message with a slot for an untyped deserialized object.
 */
using UnitDriverBase;

namespace TelroVex
{
   internal class DrasaNoXmlResponseMsg : HttpResponseMsg
   {
      private object m_DeserializedObj;

      public object DeserializedObj
      {
         get { return m_DeserializedObj; }
         set { m_DeserializedObj = value; }
      }
   }
}
