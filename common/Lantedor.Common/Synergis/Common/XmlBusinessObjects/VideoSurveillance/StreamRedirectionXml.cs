using System.Collections.Generic;
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>A server's redirector configuration: with the advanced strategy, which network cards serve which kinds of stream.</summary>
    public class StreamRedirectionXml : XmlBusinessObjectBase
    {
        public StreamRedirectionXml()
        {
            RedirectionStrategyList = new List<RedirectionStrategyConfiguration>();
        }

        public bool IsAdvanceRedirectionStrategy { get; set; }

        public List<RedirectionStrategyConfiguration> RedirectionStrategyList { get; set; }
    }
}
