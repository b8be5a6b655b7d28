using System;
using System.Threading.Tasks;
using Lantedor.Media.Activities;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Video.IO.MP4;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Gateway.Controllers
{
    /// <summary>
    /// Where a web stream's media goes: JPEG pictures as they are, MP4 fragments (with whether
    /// the fragment is the initialization segment, and its generation) as the MSE writer cuts them.
    /// </summary>
    internal abstract class ClientChannel
    {
        public Task WriteAsync(StreamableContent content)
        {
            var fragment = content.Try<Tuple<Mp4Fragment, bool, Generation>>();
            if (fragment != null)
                return WriteH264Async(fragment.Item1, fragment.Item2, fragment.Item3);
            var frame = content.Try<WrappedEncodedFrame>();
            if (frame != null)
                return WriteJpegAsync(frame);
            throw new NotSupportedException($"{content.ContentType.Name} cannot be sent to a web client.");
        }

        public abstract string GetStatus(int tabCount);

        protected abstract Task WriteJpegAsync(WrappedEncodedFrame wrapped);

        protected abstract Task WriteH264Async(Mp4Fragment segment, bool isInit, Generation generation);
    }
}
