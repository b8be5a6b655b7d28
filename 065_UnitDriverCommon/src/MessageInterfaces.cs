using System;
using System.Threading;
using System.Threading.Tasks;
using Cameras.Common.Parameters;

namespace UnitDriverCommon
{
    /// <summary>
    /// A request to a unit: where it goes and with which connection settings.
    /// </summary>
    public interface IRequestMsg
    {
        Uri Uri { get; }
        ConnectParams ConnectParams { get; }
    }

    /// <summary>
    /// The result of a request, filled by whoever answers it.
    /// </summary>
    public interface IResponseMsg
    {
        ResponseParams ResponseParams { get; set; }
        Exception Exception { get; set; }
        uint? BetterAuthScheme { get; set; }
        void SetErrorInfo(StatusCode status, string details);
    }

    /// <summary>
    /// What an HTTP exchange returns beside the parsed page; each retriever adds its own fields.
    /// </summary>
    public interface IHttpResponseMsg
    {
    }

    /// <summary>
    /// A request whose body is posted.
    /// </summary>
    public interface IHttpPostRequestMsg : IRequestMsg
    {
        string ContentType { get; }
        byte[] ContentData { get; }
    }

    public interface IHttpPageRetriever
    {
        Task GetWebPageAsync(IRequestMsg requestMsg, IResponseMsg responseMsg, CancellationToken ct);
    }

    /// <summary>
    /// Only the first size bytes of the buffer are data.
    /// </summary>
    public delegate void DataReceived(byte[] buffer, int size);

    /// <summary>
    /// A source of stream data, configured by parameters and raising OnDataReceived while it
    /// receives.
    /// </summary>
    public interface IGenericDataReceiver<TParamValuePairContainer, TParamValuePair, TParameterTypeEnum>
        where TParamValuePairContainer : GenericParamValuePairContainer<TParamValuePair, TParameterTypeEnum>
        where TParamValuePair : GenericParamValuePair<TParameterTypeEnum>
        where TParameterTypeEnum : struct, IConvertible, IComparable
    {
        event DataReceived OnDataReceived;
        bool IsReceiving();
        bool StartReceiving();
        bool StopReceiving();
        bool SetConfig(TParamValuePairContainer paramValuePairContainer);
    }
}
