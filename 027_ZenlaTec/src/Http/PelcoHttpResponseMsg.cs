/*
 * Holds the raw page text that the retriever stores after a non-empty reply.
 */
using UnitDriverBase;

namespace ZenlaTec.Http
{
    public class PelcoHttpResponseMsg : HttpResponseMsg
    {
        public string Response { get; set; }
    }
}
