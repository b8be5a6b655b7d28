/*
 * Checks whether a unit is supported by scanning the fetched HTTP page text: a page naming an MPEG
 * or Mjpeg format sets status OK, and any other page sets UnitModelNotSupported.
 */
using UnitDriverBase;

namespace JalroTo
{
	public class BratetraDalvofenHttpPageRetriever : HttpPageRetriever
	{
		internal void ParseResultPage_TestAccessor(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
		{
			ParseResultPage(requestMsg, page, responseMsg);
		}

		protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
		{
			// Contains is an ordinal, case-sensitive match, so "mpeg" or "MJPEG" in the page would
			// not count.
			if (page.Contains("Mjpeg") || page.Contains("MPEG"))
            {
                responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
            }
			else
            {
                responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.UnitModelNotSupported;
            }
		}
	}
}
