/*
 * Turns a camera's plain-text reply into QuaretiaMsgParam values held in a
 * QuaretiaHttpResponseMsg. GetWebPage defers to the base four-argument overload inside a
 * SafeIterativeTask. ParseResultPage reports an empty page as an error on the outer response, and
 * otherwise parses only when the internal response is a QuaretiaHttpResponseMsg. ParseStringPage
 * either records a single '#' error line or reads key=value lines, lowercases the dotted key and
 * dispatches on its first segment to one helper per section, each writing into that internal
 * response. Exceptions from parsing go to ProcessException together with the outer response.
 */
namespace DalraVan.HttpPageRetriever
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Ccr.Core;

    using UnitDriverBase;

    using UnitDriverCommon;

    /// <summary>
    /// Http Page Retriever for Quaretia camera
    /// </summary>
    internal class QuaretiaHttpPageRetriever : HttpPageRetriever
    {
        public override IEnumerator<ITask> GetWebPage(
            RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            // Yields one task that wraps the four-argument overload, forwarding the three messages
            // unchanged with false as the last argument.
            yield return new SafeIterativeTask(() => GetWebPage(requestMsg, responseMsg, internalResponseMsg, false));
        }

        /// <summary>
        /// The base's abstract parser (its GetWebPage without a reply object): parsed with no
        /// internal response, so only an empty page is reported.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            ParseResultPage(requestMsg, page, responseMsg, null);
        }

        protected override void ParseResultPage(
            RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // Null and empty pages both land here; the error goes on the outer responseMsg,
                // not on the internal message that parsed values go into.
                if (string.IsNullOrEmpty(page))
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "ParseResultPage: Received an empty answer from the unit");
                    return;
                }

                // Any other HttpResponseMsg type, or null, leaves the page unread with no error
                // set.
                var respMsg = internalResponseMsg as QuaretiaHttpResponseMsg;
                if (respMsg != null)
                {
                    this.ParseStringPage(respMsg, page);
                }
            }
            catch (Exception e)
            {
                // Catches failures from the helpers, such as Substring on a malformed position
                // value, and reports them on the outer responseMsg.
                this.ProcessException(e, responseMsg);
            }
        }

        /// <summary>
        /// Парсинг страницы с текстовым представлением текущего состояния камеры
        /// </summary>
        /// <param name="respMsg">Промежуточный ответ на запрос</param>
        /// <param name="page">Строка с текстовой страницей, которая была получена с устройства</param>
        private void ParseStringPage(QuaretiaHttpResponseMsg respMsg, string page)
        {
            // Empty entries are dropped, so blank lines disappear; a page made only of line breaks
            // gives no lines and adds nothing.
            var lines = page.Split(new[] { "\r\n", "\r", "\n", "\n\r" }, StringSplitOptions.RemoveEmptyEntries);

            // The error form is recognised only when the whole page is one line. Example: "#5|Bad
            // request" splits into "#5" and "Bad request", giving ErrorCode "#5" with the '#' kept
            // and ErrorMsg "Bad request"; parts after the second are dropped.
            if (1 == lines.Count() && lines[0].StartsWith("#"))
            {
                var errorLineParams = lines[0].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                // A '#' line without a '|' separator falls through to the key=value reading below.
                if (2 <= errorLineParams.Count())
                {
                    respMsg.Add(QuaretiaMsgParam.ErrorCode, errorLineParams[0]);
                    respMsg.Add(QuaretiaMsgParam.ErrorMsg, errorLineParams[1]);
                    return;
                }
            }

            // Only lines splitting into exactly two non-empty parts survive: "a.b=1" passes, while
            // "a.b=" or a value that itself contains '=' is skipped.
            var linesParams =
                lines.Select(line => line.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
                     .Where(lineParams => 2 == lineParams.Count());
            foreach (var lineParams in linesParams)
            {
                // Only the key is lowercased, so every case label here and in the helpers is
                // lowercase while values keep the camera's case. Example:
                // "VideoCodec.A.B.C.MaxFps=30" gives five segments ending in "maxfps", which
                // ParseVideoCodecLine stores as FrameRate "30".
                var tree = lineParams[0].ToLower().Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (!tree.Any())
                {
                    // A key made only of dots leaves no segments; returning here ends the whole
                    // page, so later lines are not read.
                    return;
                }

                var action = tree[0];
                // First segments with no case below are ignored.
                switch (action)
                {
                    case "brand":
                        this.ParseBrandLine(respMsg, tree, lineParams);
                        break;
                    case "getcurposition":
                        // Example: "10,-5,3": the first comma is at index 2, so Pan is "10"; the
                        // next search starts at 3 and finds the comma at 5, so Tilt is
                        // Substring(3, 2) = "-5"; Zoom is the rest, "3", so any further commas
                        // stay inside Zoom.
                        var param = lineParams[1];
                        int startPos = 0;
                        int commaPosition = 0;
                        // With no comma IndexOf gives -1 and Substring throws
                        // ArgumentOutOfRangeException, as it does below with only one comma;
                        // ParseResultPage's catch passes that to ProcessException.
                        commaPosition = param.IndexOf(",", StringComparison.InvariantCultureIgnoreCase);
                        respMsg.Add(QuaretiaMsgParam.Pan, param.Substring(startPos, commaPosition));
                        startPos = commaPosition + 1;
                        commaPosition = param.IndexOf(",", startPos, StringComparison.InvariantCultureIgnoreCase);
                        respMsg.Add(QuaretiaMsgParam.Tilt, param.Substring(startPos, commaPosition - startPos));
                        respMsg.Add(QuaretiaMsgParam.Zoom, param.Substring(commaPosition + 1));
                        break;
                    case "ptzid":
                        respMsg.Add(QuaretiaMsgParam.PtzId, lineParams[1]);
                        break;
                    case "network":
                        this.ParseNetworkLine(respMsg, tree, lineParams);
                        break;
                    case "server":
                        this.ParseServerLine(respMsg, tree, lineParams);
                        break;
                    case "system":
                        this.ParseSystemLine(respMsg, tree, lineParams);
                        break;
                    case "version":
                        this.ParseVersionLine(respMsg, tree, lineParams);
                        break;
                    case "videocodec":
                        this.ParseVideoCodecLine(respMsg, tree, lineParams);
                        break;
                    case "videoin":
                        this.ParseVideoInLine(respMsg, tree, lineParams);
                        break;
                }
            }
        }

        /// <summary>
        /// Compares the whole lowercased key, so tree is unused; only brand.prodshortname is kept,
        /// as ModelName.
        /// </summary>
        private void ParseBrandLine(QuaretiaHttpResponseMsg respMsg, string[] tree, string[] lineParams)
        {
            switch (lineParams[0].ToLower())
            {
                case "brand.prodshortname":
                    respMsg.Add(QuaretiaMsgParam.ModelName, lineParams[1]);
                    break;
            }
        }

        private void ParseNetworkLine(QuaretiaHttpResponseMsg respMsg, string[] tree, string[] lineParams)
        {
            switch (lineParams[0].ToLower())
            {
                // Only the eth0 interface's MAC is read.
                case "network.eth0.mac":
                    respMsg.UpdateOrAdd(QuaretiaMsgParam.MacAddress, lineParams[1]);
                    break;
            }
        }

        private void ParseServerLine(QuaretiaHttpResponseMsg respMsg, string[] tree, string[] lineParams)
        {
            // Chooses by key depth and reads only the last segment, so the middle segments naming
            // a particular server or stream are dropped and, for example, port lines at the same
            // depth from different servers all map to Port.
            switch (tree.Length)
            {
                case 3:
                    switch (tree[2])
                    {
                        case "enable":
                            // Server and videocodec enable lines all write the same Enable
                            // parameter, so respMsg cannot tell which section a value came from.
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.Enable, lineParams[1]);
                            break;
                        case "port":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.Port, lineParams[1]);
                            break;
                        // The reply key is nbrofrtsp, while the converter's request name for
                        // NbRtspServers is nbrofrtp.
                        case "nbrofrtsp":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.NbRtspServers, lineParams[1]);
                            break;
                        case "nbrofchannel":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.NbRtspChannels, lineParams[1]);
                            break;
                    }

                    break;
                case 4:
                    switch (tree[3])
                    {
                        case "enable":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.Enable, lineParams[1]);
                            break;
                        case "packetsize":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.PacketSize, lineParams[1]);
                            break;
                        case "name":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.StreamName, lineParams[1]);
                            break;
                    }

                    break;
                case 5:
                    switch (tree[4])
                    {
                        case "enable":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.Enable, lineParams[1]);
                            break;
                        case "packetsize":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.PacketSize, lineParams[1]);
                            break;
                        case "name":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.StreamName, lineParams[1]);
                            break;
                    }

                    break;
            }
        }

        private void ParseSystemLine(QuaretiaHttpResponseMsg respMsg, string[] tree, string[] lineParams)
        {
            // Matches whole keys, like ParseBrandLine; nbrofvideoin is stored as NbVideoEncoders.
            switch (lineParams[0].ToLower())
            {
                case "system.info.nbrofvideoin":
                    respMsg.Add(QuaretiaMsgParam.NbVideoEncoders, lineParams[1]);
                    break;
                case "system.info.option.ptzcam":
                    respMsg.Add(QuaretiaMsgParam.PtzCam, lineParams[1]);
                    break;
            }
        }

        private void ParseVersionLine(QuaretiaHttpResponseMsg respMsg, string[] tree, string[] lineParams)
        {
            switch (lineParams[0].ToLower())
            {
                case "version.firmware":
                    respMsg.Add(QuaretiaMsgParam.Firmware, lineParams[1]);
                    break;
            }
        }

        private void ParseVideoCodecLine(QuaretiaHttpResponseMsg respMsg, string[] tree, string[] lineParams)
        {
            // Three-segment keys give the stream count, four-segment keys enable and codec,
            // five-segment keys the encoding settings; other depths are ignored.
            switch (tree.Length)
            {
                case 3:
                    switch (tree[2])
                    {
                        case "nbrofstream":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.NbVideoStreams, lineParams[1]);
                            break;
                    }

                    break;
                case 4:
                    switch (tree[3])
                    {
                        case "enable":
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.Enable, lineParams[1]);
                            break;
                        case "standard":
                            // The codec is read from the standard key, not from the converter's
                            // request name codec.
                            respMsg.UpdateOrAdd(QuaretiaMsgParam.Codec, lineParams[1]);
                            break;
                    }

                    break;
                case 5:
                    switch (tree[4])
                    {
                        case "resolution":
                            // Depth-five settings use Add rather than the UpdateOrAdd of the
                            // shallower branches.
                            respMsg.Add(QuaretiaMsgParam.Resolution, lineParams[1]);
                            break;
                        // Both qvalue and quality land in Quality; the converter's request name is
                        // qvalue.
                        case "qvalue":
                        case "quality":
                            respMsg.Add(QuaretiaMsgParam.Quality, lineParams[1]);
                            break;
                        case "maxfps":
                            respMsg.Add(QuaretiaMsgParam.FrameRate, lineParams[1]);
                            break;
                        case "maxbitrate":
                            respMsg.Add(QuaretiaMsgParam.BitRateMax, lineParams[1]);
                            break;
                        case "bitrate":
                            respMsg.Add(QuaretiaMsgParam.BitRate, lineParams[1]);
                            break;
                        case "pcount":
                            respMsg.Add(QuaretiaMsgParam.GopSize, lineParams[1]);
                            break;
                    }

                    break;
            }
        }

        private void ParseVideoInLine(QuaretiaHttpResponseMsg respMsg, string[] tree, string[] lineParams)
        {
            // Only three-segment videoin keys are read; deeper ones are ignored.
            if (3 == tree.Length)
            {
                switch (tree[2])
                {
                    case "standard":
                        // standard under videoin fills VideoFormat, whereas under videocodec it
                        // fills Codec.
                        respMsg.UpdateOrAdd(QuaretiaMsgParam.VideoFormat, lineParams[1]);
                        break;
                }
            }
        }
    }
}
