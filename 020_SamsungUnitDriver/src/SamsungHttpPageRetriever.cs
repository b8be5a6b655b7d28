/*
 * Turns the unit's plain-text CGI replies into parameters on a Samsung response message.
 * GetWebPage wraps the base overload in a SafeIterativeTask. ParseResultPage, with the internal
 * response message, reports an empty page as a timeout error. Otherwise it splits the text into
 * lines and maps recognized "key:value" lines onto SamsungMsgParam entries. A reply that is a lone
 * OK or NG line is stored as the return value instead, and any exception during parsing goes to
 * ProcessException with the caller's response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver
{
	internal class SamsungHttpPageRetriever : HttpPageRetriever
	{
		#region Methods
        public override IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
		{
			// Yields one task that runs the base four-argument overload; what its trailing false
			// argument controls is decided by the base class.
			yield return new SafeIterativeTask(() => GetWebPage(requestMsg, responseMsg, internalResponseMsg, false));
		}
		#endregion



		#region Protected/Internal Methods
        /// <summary>
        /// This overload does nothing; only the overload that also receives the internal response
        /// message parses the page.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // A null or empty body is reported as RequestTimeout, and nothing is added to the
                // response.
                if (string.IsNullOrEmpty(page))
                {
                    responseMsg.SetErrorInfo(StatusCode.RequestTimeout, "ParseResultPage: Received an empty answer from the unit");
                    return;
                }
                // When the internal message is not a SamsungHttpResponseMsg, the page is ignored
                // and no error is set.
                SamsungHttpResponseMsg msg = internalResponseMsg as SamsungHttpResponseMsg;
                if (msg != null)
                    ParseStringPage(msg, page);
            }
            catch (Exception ex)
            {
                // Any exception thrown while splitting or adding values is handed to the base
                // ProcessException together with the outer response message.
                ProcessException(ex, responseMsg);
            }
        }

        private void ParseStringPage(SamsungHttpResponseMsg samsungRespMsg, string page)
        {
            // Splitting on every newline style with RemoveEmptyEntries drops blank lines, so
            // "a:1\r\n\r\nb:2" gives exactly two lines.
            string[] lines = page.Split(new string[] { "\r\n", "\r", "\n", "\n\r" }, StringSplitOptions.RemoveEmptyEntries);

            // Sunapi register command result validation only
            if (lines.Count() == 1 && (lines[0].Equals("OK") || lines[0].Equals("NG")))
            {
                // Only a reply that is exactly one OK or NG line takes this path; the line is
                // stored verbatim under ReturnValue and no key matching follows.
                samsungRespMsg.Add(SamsungMsgParam.ReturnValue, lines[0]);
                return;
            }

            // Each line is split on ':' with empty pieces removed, and only lines with at least
            // two pieces are kept. A value that itself holds ':' is cut at the first one:
            // "ModelName:A:B" stores "A". Lines like "key:" or ":x" leave one piece and are
            // dropped.
            var param = lines.Select(line => line.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries)).Where(lineParams => (2 <= lineParams.Count()));
            foreach (var lineParam in param)
            {
                string key = lineParam[0];
                // Keys must match exactly, and unrecognized keys are skipped. Add is called once
                // per matching line, so a key repeated in the page is added once per occurrence.
                switch (key)
                {
                    case "ModelName":
                        samsungRespMsg.Add(SamsungMsgParam.ModelName, lineParam[1]);
                        break;

                    case "Video.1.PanTilt":
                        samsungRespMsg.Add(SamsungMsgParam.PanTiltSupported, lineParam[1]);
                        break;

                    case "Video.1.PanTilt.Speed":
                        // A comma marks a range such as "1,64", which is stored as
                        // PanTiltSpeedRange; a single number such as "64" is stored as
                        // PanTiltSpeedMax instead.
                        if (lineParam[1].Contains(","))
                            samsungRespMsg.Add(SamsungMsgParam.PanTiltSpeedRange, lineParam[1]);
                        else
                            samsungRespMsg.Add(SamsungMsgParam.PanTiltSpeedMax, lineParam[1]);
                        break;

                    case "Video.1.Zoom":
                        samsungRespMsg.Add(SamsungMsgParam.ZoomSupported, lineParam[1]);
                        break;

                    case "Video.1.Zoom.Speed":
                        // This uses the same range-or-maximum split as the pan/tilt speed above.
                        if (lineParam[1].Contains(","))
                            samsungRespMsg.Add(SamsungMsgParam.ZoomSpeedRange, lineParam[1]);
                        else
                            samsungRespMsg.Add(SamsungMsgParam.ZoomSpeedMax, lineParam[1]);
                        break;

                    case "Video.1.MaxPreset":
                        samsungRespMsg.Add(SamsungMsgParam.MaxPreset, lineParam[1]);
                        break;

                    case "Video.1.AutoFocus":
                        samsungRespMsg.Add(SamsungMsgParam.AutoFocusSupported, lineParam[1]);
                        break;

                    case "Video.1.FastPTZ":
                        samsungRespMsg.Add(SamsungMsgParam.FastPtz, lineParam[1]);
                        break;

                    case "Video.1.VelocityPTZ":
                        samsungRespMsg.Add(SamsungMsgParam.VelocityPtz, lineParam[1]);
                        break;

                    case "pan":
                        samsungRespMsg.Add(SamsungMsgParam.Pan, lineParam[1]);
                        break;

                    case "tilt":
                        samsungRespMsg.Add(SamsungMsgParam.Tilt, lineParam[1]);
                        break;

                    case "zoom":
                        samsungRespMsg.Add(SamsungMsgParam.Zoom, lineParam[1]);
                        break;

                    case "CGI.Command.Control.PTZ":
                        samsungRespMsg.Add(SamsungMsgParam.PtzType, lineParam[1]);
                        break;

                    // "1" is normalized to "true" and "0" to "false" before IrisSupported is
                    // stored; any other text, such as "2", is stored unchanged.
                    case "iris":
                        string strIsTrue = "false";
                        if (lineParam[1] == "1")
                        {
                            strIsTrue = "true";
                            lineParam[1] = strIsTrue;
                        }
                        else if (lineParam[1] == "0")
                        {
                            lineParam[1] = strIsTrue;
                        }
                        samsungRespMsg.Add(SamsungMsgParam.IrisSupported, lineParam[1]);
                        break;

                    case "iris_manual":
                        samsungRespMsg.Add(SamsungMsgParam.IrisManual, lineParam[1]);
                        break;
                }
            }
        }
		#endregion
	}
}
