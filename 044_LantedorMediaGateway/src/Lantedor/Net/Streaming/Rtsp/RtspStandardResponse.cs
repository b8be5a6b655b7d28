/*
 * Sets a response body and adds Content-Type plus a Content-Length counted in UTF-8 bytes rather
 * than characters, so "é" counts as two.
 */
using System.Text;
using Lantedor.Net.Streaming.Rtsp.Header;

namespace Lantedor.Net.Streaming.Rtsp
{
    
    internal class RtspStandardResponse: RtspResponse
    {
        public override void SetBody(string contentType, string body)
        {
            Header.AddHeaderField(new RtspHeaderField("Content-Type", contentType));
            Header.AddHeaderField(new RtspHeaderField("Content-Length", Encoding.UTF8.GetByteCount(body).ToString()));
            Body = body;
        }

    }
}
