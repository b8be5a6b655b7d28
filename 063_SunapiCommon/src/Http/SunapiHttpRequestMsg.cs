using UnitDriverBase;

namespace SunapiCommon.Http
{
    /// <summary>
    /// Sunapi HTTP request message.
    /// </summary>
    public abstract class SunapiHttpRequestMsg : RequestMsg
    {
    }
}
