/*
 * Turns the text replies of SUNAPI devices into parameter–value entries on a
 * SunapiHttpResponseMsg. GetWebPage hands the request to the inherited retrieval logic, which
 * passes the page text to ParseResultPage. ParseResultPage rejects empty pages, stores attribute
 * pages whole, and sends CGI pages to ParseCgiPage. ParseCgiPage first checks for the four-line
 * "NG" error page and, if the page is not one, picks a per-CGI parser by the request's Cgi value.
 * Each parser splits the page into "key=value" lines, splits keys on '.', and adds recognised
 * values, using key segments such as channel or profile indexes as format arguments of Add.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon.Http
{
    public class SunapiHttpPageRetriever : HttpPageRetriever
    {
        #region Private constants

        /// <summary>
        /// Separator used to break the answer into separate lines.
        /// </summary>
        private static readonly char[] LINE_SEPARATOR_ARRAY = new char[] { '\r', '\n' };

        private const int ERROR_PAGE_LENGTH = 4;
        private const int ERROR_PAGE_RETURNVALUE_INDEX = 0;
        private const int ERROR_PAGE_ERRORCODE_INDEX = 1;
        private const int ERROR_PAGE_ERRORDETAILS_INDEX = 3;

        /// <summary>
        /// Image keys must have exactly three dot-separated parts, such as "A.0.IrisMode"; the
        /// setting name is the last part.
        /// </summary>
        private const int IMAGE_PAGE_LINE_SIZE = 3;

        /// <summary>
        /// PTZ config keys must have exactly three dot-separated parts: a prefix, the channel id
        /// and the setting name.
        /// </summary>
        private const int PTZCONFIG_PAGE_LINE_SIZE = 3;

        /// <summary>
        /// IO keys must have exactly three dot-separated parts: a prefix, the port index and the
        /// setting name.
        /// </summary>
        private const int IO_PARAMETER_FIELDS_COUNT = 3;

        #endregion

        #region HttpPageRetriever methods

        /// <summary>
        /// Yields a single SafeIterativeTask for the CCR scheduler, and that task runs the
        /// inherited four-argument GetWebPage overload with false as its last argument.
        /// </summary>
        public override IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            yield return new SafeIterativeTask(() =>
            {
                return GetWebPage(requestMsg, responseMsg, internalResponseMsg, false);
            });
        }

        /// <summary>
        /// The base's abstract parser (GetWebPage without a reply object): parsed into a throw-away
        /// reply, so only the status (empty page, "NG" answer) reaches responseMsg.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            // A fresh SunapiHttpResponseMsg is built here, so the cast in the four-argument
            // overload always succeeds, but the parsed values are dropped when this method
            // returns.
            ParseResultPage(requestMsg, page, responseMsg, new SunapiHttpResponseMsg());
        }

        /// <summary>
        /// Entry point for the parsed page: it checks for an empty page, then picks a branch by the
        /// concrete request type. Any exception thrown while parsing goes to ProcessException with
        /// responseMsg, not to the caller.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // A null or empty page sets InvalidResponseFromUnit and returns, so none of the
                // parsers below ever receives a null page from this path.
                if(string.IsNullOrEmpty(page))
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "ParseResultPage: Received an empty answer from the unit");
                    return;
                }

                // Requests that are neither CGI nor attribute requests fall through both branches,
                // so nothing is added and no error is set.
                if (requestMsg is SunapiCgiRequestMsg)
                {
                    // Both "as" casts may yield null; ParseCgiPage checks for that and does
                    // nothing in that case.
                    ParseCgiPage(requestMsg as SunapiCgiRequestMsg, internalResponseMsg as SunapiHttpResponseMsg, page);
                }
                else if (requestMsg is SunapiAttributesRequestMsg)
                {
                    (internalResponseMsg as SunapiHttpResponseMsg).Add(SunapiMsgParam.Attributes, page);
                }
            }
            catch(Exception e)
            {
                // ProcessException receives responseMsg, the status reply, while
                // internalResponseMsg keeps any entries added before the failure.
                ProcessException(e, responseMsg);
            }
        }

        /// <summary>
        /// Runs the error-page check before any CGI-specific parsing, so an "NG" page only yields
        /// ReturnValue, ErrorCode and ErrorDetails.
        /// </summary>
        private static void ParseCgiPage(SunapiCgiRequestMsg requestMsg, SunapiHttpResponseMsg responseMsg, string page)
        {
            // ParseErrorPage returns true when the page is an error page, and also when either
            // argument is null; in both cases the dispatch below is skipped.
            if(requestMsg != null && responseMsg != null && !ParseErrorPage(responseMsg, page))
            {
                switch (requestMsg.Cgi)
                {
                    case SunapiMsgCgi.Media:
                        ParseMediaPage(requestMsg, responseMsg, page);
                        break;
                    case SunapiMsgCgi.System:
                        ParseSystemPage(requestMsg, responseMsg, page);
                        break;
                    case SunapiMsgCgi.EventSource:
                        ParseEventSourcePage(requestMsg, responseMsg, page);
                        break;
                    case SunapiMsgCgi.PtzControl:
                        ParsePtzControlPage(requestMsg, responseMsg, page);
                        break;
                    case SunapiMsgCgi.PtzConfig:
                        ParsePtzConfigPage(requestMsg, responseMsg, page);
                        break;
                    case SunapiMsgCgi.Image:
                        ParseImagePage(requestMsg, responseMsg, page);
                        break;
                    case SunapiMsgCgi.Recording:
                        ParseRecordingPage(requestMsg, responseMsg, page);
                        break;
                    // IO and LocalOutputCgi replies share one parser. It tells IdleState keys from
                    // Sensor keys by their last key part, not by the CGI.
                    case SunapiMsgCgi.Io:
                    case SunapiMsgCgi.LocalOutputCgi:
                        ParseIoPage(requestMsg, responseMsg, page);
                        break;
                    // Any other CGI value adds nothing to the response and reports no error.
                    default:
                        break;
                }
            }
        }

        private static void ParseMediaPage(SunapiHttpRequestMsg sunapiRequestMsg, SunapiHttpResponseMsg sunapiResponseMsg, string page)
        {
            // Splitting on both '\r' and '\n' with RemoveEmptyEntries treats CRLF, CR and LF
            // endings alike and drops blank lines.
            var lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
            // Split lines into key value pairs (removing empty lines)
            var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries)).Where(lineParams => lineParams.Length == 2);
            foreach (var line in lineParameters)
            {
                // Example: "Channel.0.Profile.1.Bitrate=2048" gives parameters
                // ["Channel","0","Profile","1","Bitrate"] and line[1] "2048".
                var parameters = line[0].Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Where(a => a.Length > 0).ToList();
                // Keys shorter than a branch expects make the list indexer throw
                // ArgumentOutOfRangeException. That is caught below, so only that line is skipped
                // and parsing goes on with the next one.
                try
                {
                    switch (parameters[0])
                    {
                        case "Channel":
                            // Channel keys need at least three parts. parameters[1] is the channel
                            // index, passed to Add as the format argument for the parameter.
                            switch (parameters[2])
                            {
                                case "EncodingType":
                                    sunapiResponseMsg.Add(SunapiMsgParam.Channel_X_EncodingType, line[1], parameters[1]);
                                    break;
                                case "Profile":
                                    // Profile keys carry both a channel index and a profile index,
                                    // so they go to a helper that reads parts 3 to 5.
                                    ParseProfile(sunapiResponseMsg, parameters, line);
                                    break;
                                case "NetworkProfile":
                                    sunapiResponseMsg.Add(SunapiMsgParam.Channel_X_NetworkProfile, line[1], parameters[1]);
                                    break;
                                case "RecordProfile":
                                    sunapiResponseMsg.Add(SunapiMsgParam.Channel_X_RecordProfile, line[1], parameters[1]);
                                    break;
                                case "EventProfile":
                                    sunapiResponseMsg.Add(SunapiMsgParam.Channel_X_EventProfile, line[1], parameters[1]);
                                    break;
                                case "Mode":
                                    sunapiResponseMsg.Add(SunapiMsgParam.WiseStreamMode, line[1], parameters[1]);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case "Profile":
                            // Only the bare key "Profile" is taken; a dotted key such as
                            // "Profile.x" is ignored.
                            if(parameters.Count == 1)
                            {
                                sunapiResponseMsg.Add(SunapiMsgParam.Profile, line[1]);
                            }
                            break;
                        case "URI":
                            // Only the bare key "URI" is taken, with no channel or profile index.
                            if(parameters.Count == 1)
                            {
                                sunapiResponseMsg.Add(SunapiMsgParam.Uri, line[1]);
                            }
                            break;
                        case "H264":
                            ParseH264Parameters(sunapiResponseMsg, parameters, line);
                            break;
                        case "MJPEG":
                            ParseMjpegParameters(sunapiResponseMsg, parameters, line);
                            break;
                        case "MPEG4":
                            ParseMpeg4Parameters(sunapiResponseMsg, parameters, line);
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception)
                {
                    // ignore invalid parameters
                }
            }
        }
        /// <summary>
        /// Expects keys of the form "Channel.&lt;ch&gt;.Profile.&lt;pf&gt;.&lt;name&gt;", with the
        /// channel id at index 1 and the profile id at index 3. Example:
        /// "Channel.0.Profile.1.Bitrate=2048" adds Bitrate with value "2048" and format arguments
        /// "0" and "1". Keys with fewer than five parts throw, and ParseMediaPage catches the
        /// exception.
        /// </summary>
        private static void ParseProfile(SunapiHttpResponseMsg sunapiResponseMsg, List<string> parameters, string[] line)
        {
            // There is no default branch, so an unknown setting name adds nothing.
            switch (parameters[4])
            {
                case "AudioInputEnable":
                    sunapiResponseMsg.Add(SunapiMsgParam.AudioInputEnable, line[1], parameters[1], parameters[3]);
                    break;
                case "Bitrate":
                    sunapiResponseMsg.Add(SunapiMsgParam.Bitrate, line[1], parameters[1], parameters[3]);
                    break;
                case "CompressionLevel":
                    sunapiResponseMsg.Add(SunapiMsgParam.Compression, line[1], parameters[1], parameters[3]);
                    break;
                case "EncodingType":
                    sunapiResponseMsg.Add(SunapiMsgParam.EncodingType, line[1], parameters[1], parameters[3]);
                    break;
                case "FrameRate":
                    sunapiResponseMsg.Add(SunapiMsgParam.FrameRate, line[1], parameters[1], parameters[3]);
                    break;
                case "Name":
                    sunapiResponseMsg.Add(SunapiMsgParam.Name, line[1], parameters[1], parameters[3]);
                    break;
                case "Resolution":
                    sunapiResponseMsg.Add(SunapiMsgParam.Resolution, line[1], parameters[1], parameters[3]);
                    break;
                case "RTPMulticastAddress":
                    sunapiResponseMsg.Add(SunapiMsgParam.MulticastAddress, line[1], parameters[1], parameters[3]);
                    break;
                case "RTPMulticastEnable":
                    sunapiResponseMsg.Add(SunapiMsgParam.MulticastEnabled, line[1], parameters[1], parameters[3]);
                    break;
                case "RTPMulticastPort":
                    sunapiResponseMsg.Add(SunapiMsgParam.MulticastPort, line[1], parameters[1], parameters[3]);
                    break;
                case "H264":
                    // The H264 sub-settings need a sixth key part. Example:
                    // "Channel.0.Profile.1.H264.GOVLength=30" adds GovLength "30" for channel 0
                    // and profile 1.
                    switch (parameters[5])
                    {
                        case "BitrateControlType":
                            sunapiResponseMsg.Add(SunapiMsgParam.BitrateControl, line[1], parameters[1], parameters[3]);
                            break;
                        case "GOVLength":
                            sunapiResponseMsg.Add(SunapiMsgParam.GovLength, line[1], parameters[1], parameters[3]);
                            break;
                        default:
                            break;

                    }
                    break;
            }
        }
        /// <summary>
        /// Reads codec limits from keys of the form "H264.General.&lt;idx&gt;.&lt;name&gt;".
        /// Example: "H264.General.0.MaxFPS=30" adds H264_General_X_MaxFPS "30" with format argument
        /// "0". Other second parts than "General" are ignored.
        /// </summary>
        private static void ParseH264Parameters(SunapiHttpResponseMsg sunapiResponseMsg, List<string> parameters, string[] line)
        {
            switch (parameters[1])
            {
                case "General":
                    switch (parameters[3])
                    {
                        case "MaxFPS":
                            sunapiResponseMsg.Add(SunapiMsgParam.H264_General_X_MaxFPS, line[1], parameters[2]);
                            break;
                        case "MaxCBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.H264_General_X_MaxCBR, line[1], parameters[2]);
                            break;
                        case "MinCBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.H264_General_X_MinCBR, line[1], parameters[2]);
                            break;
                        case "MaxVBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.H264_General_X_MaxVBR, line[1], parameters[2]);
                            break;
                        case "MinVBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.H264_General_X_MinVBR, line[1], parameters[2]);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Same four-part key layout and limit names as the H264 helper, stored under the Mjpeg_*
        /// parameters.
        /// </summary>
        private static void ParseMjpegParameters(SunapiHttpResponseMsg sunapiResponseMsg, List<string> parameters, string[] line)
        {
            switch (parameters[1])
            {
                case "General":
                    switch (parameters[3])
                    {
                        case "MaxFPS":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mjpeg_General_X_MaxFPS, line[1], parameters[2]);
                            break;
                        case "MaxCBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mjpeg_General_X_MaxCBR, line[1], parameters[2]);
                            break;
                        case "MinCBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mjpeg_General_X_MinCBR, line[1], parameters[2]);
                            break;
                        case "MaxVBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mjpeg_General_X_MaxVBR, line[1], parameters[2]);
                            break;
                        case "MinVBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mjpeg_General_X_MinVBR, line[1], parameters[2]);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Same four-part key layout and limit names as the H264 helper, stored under the Mpeg4_*
        /// parameters.
        /// </summary>
        private static void ParseMpeg4Parameters(SunapiHttpResponseMsg sunapiResponseMsg, List<string> parameters, string[] line)
        {
            switch (parameters[1])
            {
                case "General":
                    switch (parameters[3])
                    {
                        case "MaxFPS":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mpeg4_General_X_MaxFPS, line[1], parameters[2]);
                            break;
                        case "MaxCBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mpeg4_General_X_MaxCBR, line[1], parameters[2]);
                            break;
                        case "MinCBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mpeg4_General_X_MinCBR, line[1], parameters[2]);
                            break;
                        case "MaxVBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mpeg4_General_X_MaxVBR, line[1], parameters[2]);
                            break;
                        case "MinVBRTargetBitrate":
                            sunapiResponseMsg.Add(SunapiMsgParam.Mpeg4_General_X_MinVBR, line[1], parameters[2]);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// System keys are matched whole, without a dot split, and carry no index.
        /// </summary>
        private static void ParseSystemPage(SunapiHttpRequestMsg sunapiRequestMsg, SunapiHttpResponseMsg sunapiResponseMsg, string page)
        {
            var lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
            
            // Split lines into key value pairs (removing empty lines)
            var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries)).Where(lineParams => lineParams.Count() >= 2);
            foreach(var line in lineParameters)
            {
                switch (line[0])
                {
                    case "Model":
                        sunapiResponseMsg.Add(SunapiMsgParam.ModelName, line[1]);
                        break;
                    case "ConnectedMACAddress":
                        sunapiResponseMsg.Add(SunapiMsgParam.MacAddress, line[1]);
                        break;
                    case "FirmwareVersion":
                        sunapiResponseMsg.Add(SunapiMsgParam.FirmwareVersion, line[1]);
                        break;
                    case "DeviceType":
                        sunapiResponseMsg.Add(SunapiMsgParam.DeviceType, line[1]);
                        break;
                    case "SerialNumber":
                        sunapiResponseMsg.Add(SunapiMsgParam.SystemSerialNumber, line[1]);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reads per-channel detection settings from keys of the form
        /// "Channel.&lt;ch&gt;.&lt;name&gt;", with the channel index as the format argument. Short
        /// keys throw and are skipped in the catch below.
        /// </summary>
        private static void ParseEventSourcePage(SunapiCgiRequestMsg requestMsg, SunapiHttpResponseMsg responseMsg, string page)
        {
            var lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
            // Split lines into key value pairs (removing empty lines)
            var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries)).Where(lineParams => lineParams.Length == 2);
            foreach (var line in lineParameters)
            {
                // Remove empty values in case property names contain spaces
                var parameters = line[0].Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Where(a => a.Length > 0).ToList();
                try
                {
                    if (parameters[0] == "Channel")
                    {
                        switch (parameters[2])
                        {
                            case "DetectionType":
                                responseMsg.Add(SunapiMsgParam.Channel_X_DetectionType, line[1], parameters[1]);
                                break;
                            case "Sensitivity":
                                responseMsg.Add(SunapiMsgParam.Channel_X_Sensitivity, line[1], parameters[1]);
                                break;
                            case "MaximumObjectSize":
                                responseMsg.Add(SunapiMsgParam.Channel_X_MaxObjectSize, line[1], parameters[1]);
                                break;
                            case "MinimumObjectSize":
                                responseMsg.Add(SunapiMsgParam.Channel_X_MinObjectSize, line[1], parameters[1]);
                                break;
                            case "MaximumObjectSizeInPixels":
                                responseMsg.Add(SunapiMsgParam.Channel_X_MaxObjectSizeInPixels, line[1], parameters[1]);
                                break;
                            case "MinimumObjectSizeInPixels":
                                responseMsg.Add(SunapiMsgParam.Channel_X_MinObjectSizeInPixels, line[1], parameters[1]);
                                break;
                            case "ROIMode":
                                responseMsg.Add(SunapiMsgParam.Channel_X_RoiMode, line[1], parameters[1]);
                                break;
                            case "ROI":
                                // ROI lines must have exactly five parts ending in "Coordinate".
                                // Example: "Channel.0.ROI.2.Coordinate=..." adds
                                // Channel_X_Roi_Y_Coordinate with format arguments "0" and "2";
                                // any other ROI key is ignored.
                                if(parameters.Count == 5 && parameters[4].Equals("Coordinate"))
                                {
                                    responseMsg.Add(SunapiMsgParam.Channel_X_Roi_Y_Coordinate, line[1], parameters[1], parameters[3]);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    // ignore invalid parameters
                }
            }
        }
        /// <summary>
        /// PTZ position keys "Pan", "Tilt" and "Zoom" are matched whole and stored without a
        /// channel index. All other keys are ignored.
        /// </summary>
        private static void ParsePtzControlPage(SunapiCgiRequestMsg requestMsg, SunapiHttpResponseMsg responseMsg, string page)
        {
            var lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
            // Split lines into key value pairs (removing empty lines)
            var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries)).Where(lineParams => lineParams.Length == 2);
            foreach (var line in lineParameters)
            {
                try
                {
                    switch (line[0])
                    {
                            case "Pan":
                                responseMsg.Add(SunapiMsgParam.Pan, line[1]);
                                break;
                            case "Tilt":
                                responseMsg.Add(SunapiMsgParam.Tilt, line[1]);
                                break;
                            case "Zoom":
                                responseMsg.Add(SunapiMsgParam.Zoom, line[1]);
                                break;
                    }
                }
                catch (Exception)
                {
                    // ignore invalid parameters
                }
            }
        }
        private static void ParsePtzConfigPage(SunapiCgiRequestMsg requestMsg, SunapiHttpResponseMsg responseMsg, string page)
        {
            // Requires a non-null requestMsg; only responseMsg and page are checked before
            // requestMsg.Action is read.
            if (responseMsg == null || page == null)
            {
                return;
            }

            // Only View replies are parsed; for other actions the page adds nothing.
            if (requestMsg.Action == SunapiMsgAction.View)
            {
                var lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
                // Split lines into key value pairs (removing empty lines)
                var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                                        .Where(lineParams => 2 == lineParams.Length);
                foreach (var line in lineParameters)
                {
                    var parameters = line[0].Split('.');
                    if (parameters.Length != PTZCONFIG_PAGE_LINE_SIZE)
                    {
                        // The first well-formed line whose key does not have exactly three parts
                        // ends the whole loop, so later lines, valid or not, are never read.
                        return;
                    }
                    // The channel id is the middle key part, such as "0" in "X.0.Preset", and is
                    // passed as the format argument of every entry.
                    string channelId = parameters[1];
                    switch (parameters[2])
                    {
                        case "Mode":
                            responseMsg.Add(SunapiMsgParam.Mode, line[1], channelId);
                            break;
                        case "ActivationTime":
                            responseMsg.Add(SunapiMsgParam.ActivationTime, line[1], channelId);
                            break;
                        case "Group":
                            responseMsg.Add(SunapiMsgParam.Group, line[1], channelId);
                            break;
                        case "Tour":
                            responseMsg.Add(SunapiMsgParam.Tour, line[1], channelId);
                            break;
                        case "Trace":
                            responseMsg.Add(SunapiMsgParam.Trace, line[1], channelId);
                            break;
                        case "Preset":
                            responseMsg.Add(SunapiMsgParam.Preset, line[1], channelId);
                            break;
                        case "SwingMode":
                            responseMsg.Add(SunapiMsgParam.SwingMode, line[1], channelId);
                            break;
                        case "AutoPanSpeed":
                            responseMsg.Add(SunapiMsgParam.AutoPanSpeed, line[1], channelId);
                            break;
                        case "AutoPanTiltAngle":
                            responseMsg.Add(SunapiMsgParam.AutoPanTiltAngle, line[1], channelId);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the video image information page.
        /// </summary>
        /// <param name="requestMsg">Sunapi CGI request message object.</param>
        /// <param name="responseMsg">Sunapi HTTP response message object.</param>
        /// <param name="page">Contents of the web page obtained as the answer from the Sunapi unit.</param>
        private static void ParseImagePage(SunapiCgiRequestMsg requestMsg, SunapiHttpResponseMsg responseMsg, string page)
        {
            if (responseMsg == null || page == null)
            {
                return;
            }

            // As with PTZ config, only View replies are parsed, and requestMsg must not be null.
            if (requestMsg.Action == SunapiMsgAction.View)
            {
                string[] lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
                var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                                        .Where(lineParams => 2 == lineParams.Length);
                foreach (var line in lineParameters)
                {
                    var parameters = line[0].Split('.');
                    if (parameters.Length != IMAGE_PAGE_LINE_SIZE)
                    {
                        // A key that does not have exactly three parts stops parsing the rest of
                        // the page, not just this line.
                        return;
                    }
                    // IMAGE_PAGE_LINE_SIZE - 1 = 2 picks the last key part, the setting name.
                    switch (parameters[IMAGE_PAGE_LINE_SIZE - 1])
                    {
                        case "IrisFno":
                            // Image values are added with no index, so the channel part of the key
                            // is dropped. Lines for different channels add entries under the same
                            // parameter.
                            responseMsg.Add(SunapiMsgParam.IrisFno, line[1]);
                            break;
                        case "IrisMode":
                            responseMsg.Add(SunapiMsgParam.IrisMode, line[1]);
                            break;
                        case "PIrisMode":
                            responseMsg.Add(SunapiMsgParam.PIrisMode, line[1]);
                            break;
                        case "PIrisPosition":
                            responseMsg.Add(SunapiMsgParam.PIrisPosition, line[1]);
                            break;
                        case "SimpleFocus":
                            responseMsg.Add(SunapiMsgParam.SimpleFocus, line[1]);
                            break;
                        case "DISEnable":
                            responseMsg.Add(SunapiMsgParam.DISEnable, line[1]);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the recording information page.
        /// </summary>
        /// <param name="requestMsg">Sunapi CGI request message object.</param>
        /// <param name="responseMsg">Sunapi HTTP response message object.</param>
        /// <param name="page">Contents of the web page obtained as the answer from the Sunapi unit.</param>
        private static void ParseRecordingPage(SunapiCgiRequestMsg requestMsg, SunapiHttpResponseMsg responseMsg, string page)
        {
            if (responseMsg == null || page == null)
            {
                return;
            }

            // Only View replies are parsed. Unlike the image, PTZ config and IO parsers, keys of
            // an unexpected length are skipped one by one, not used to stop the loop.
            if (requestMsg.Action == SunapiMsgAction.View)
            {
                string[] lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
                var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                                        .Where(lineParams => 2 == lineParams.Length);
                foreach (var line in lineParameters)
                {
                    var parameters = line[0].Split('.');

                    // The bare key "TotalCount" gives the number of results and is stored without
                    // an index.
                    if (parameters.Length == 1 && parameters[0] == "TotalCount")
                    {
                        responseMsg.Add(SunapiMsgParam.TotalCount, line[1]);
                    }
                    else if (parameters.Length == 5)
                    {
                        switch (parameters[4])
                        {
                            case "StartTime":
                                responseMsg.Add(SunapiMsgParam.Recording_StartTime, line[1], parameters[1], parameters[3]);
                                break;
                            case "EndTime":
                                responseMsg.Add(SunapiMsgParam.Recording_EndTime, line[1], parameters[1], parameters[3]);
                                break;
                            case "Type":
                                responseMsg.Add(SunapiMsgParam.Recording_Type, line[1], parameters[1], parameters[3]);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the alarm output IO page.
        /// </summary>
        /// <param name="requestMsg">Sunapi CGI request message object.</param>
        /// <param name="responseMsg">Sunapi HTTP response message object.</param>
        /// <param name="page">Contents of the web page obtained as the answer from the Sunapi unit.</param>
        private static void ParseIoPage(SunapiCgiRequestMsg requestMsg, SunapiHttpResponseMsg responseMsg, string page)
        {
            if (responseMsg == null || page == null)
            {
                return;
            }

            // Only View replies are parsed, and requestMsg must not be null.
            if (requestMsg.Action == SunapiMsgAction.View)
            {
                var lines = page.Split(LINE_SEPARATOR_ARRAY, StringSplitOptions.RemoveEmptyEntries);
                var lineParameters = lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                                        .Where(lineParams => 2 == lineParams.Length);
                foreach (var line in lineParameters)
                {
                    var parameters = line[0].Split('.');
                    if (parameters.Length != IO_PARAMETER_FIELDS_COUNT)
                    {
                        // A key that does not have exactly three parts ends the loop, so later
                        // lines are not read.
                        return;
                    }

                    // IO_PARAMETER_FIELDS_COUNT - 1 = 2 picks the setting name; parameters[1], the
                    // port index, becomes the format argument.
                    string param = parameters[IO_PARAMETER_FIELDS_COUNT - 1];

                    if (param == "IdleState")
                    {
                        responseMsg.Add(SunapiMsgParam.AlarmOutputIdleState, line[1], parameters[1]);
                    }
                    else if (param == "Sensor")
                    {
                        responseMsg.Add(SunapiMsgParam.LocalOutputSensor, line[1], parameters[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Check if answer is the line-breaked error page.
        /// </summary>
        /// <param name="lines">splitted answer.</param>
        /// <returns>True if answer is the error page, False otherwise.</returns>
        private static bool CheckIfErrorPage(string[] lines)
        {
            // A page counts as an error page only if it has exactly four non-empty lines and the
            // first is exactly "NG" (case-sensitive). A five-line "NG" page is not treated as an
            // error.
            var result = lines != null
                && lines.Length == ERROR_PAGE_LENGTH
                && lines[ERROR_PAGE_RETURNVALUE_INDEX].Equals("NG");
            return result;
        }

        /// <summary>
        /// Parse error page if it's received from the unit.
        /// </summary>
        /// <param name="responseMsg">Sunapi HTTP response message object.</param>
        /// <param name="page">Obtained web-page.</param>
        /// <returns>True: If it is an error page, False: otherwise.</returns>
        private static bool ParseErrorPage(SunapiHttpResponseMsg responseMsg, string page)
        {
            // Returning true for null arguments makes ParseCgiPage skip parsing, as if an error
            // page had been seen.
            if(responseMsg == null || page == null)
            {
                return true;
            }

            // The separators cover CRLF, LF, CR and LFCR endings; RemoveEmptyEntries keeps blank
            // lines from changing the four-line count.
            var lines = page.Split(new string[] { "\r\n", "\r", "\n", "\n\r" }, System.StringSplitOptions.RemoveEmptyEntries);
            var isErrorPage = CheckIfErrorPage(lines);
            if (isErrorPage)
            {
                // The stored ReturnValue is always "NG", since CheckIfErrorPage has just required
                // it.
                responseMsg.Add(SunapiMsgParam.ReturnValue, lines[ERROR_PAGE_RETURNVALUE_INDEX]);

                string errorCodePair = lines[ERROR_PAGE_ERRORCODE_INDEX];
                var errorCode = "-1";
                // Without a ':' in the second line, ErrorCode falls back to "-1". With one, the
                // text between the first and second ':' is trimmed: "Error Code: 600" gives "600".
                if(errorCodePair.Contains(':'))
                {
                    errorCode = errorCodePair.Split(new[] { ':' })[1].Trim();
                }
                responseMsg.Add(SunapiMsgParam.ErrorCode, errorCode);
                // The fourth line is stored as ErrorDetails as is; the third line is not recorded.
                responseMsg.Add(SunapiMsgParam.ErrorDetails, lines[ERROR_PAGE_ERRORDETAILS_INDEX]);
            }
            return isErrorPage;
        }

        #endregion
    }
}
