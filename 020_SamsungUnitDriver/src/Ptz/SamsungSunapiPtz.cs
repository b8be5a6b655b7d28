/*
 * Queries a camera's HTTP attribute pages to fill in the PTZ capability flags and limits inherited
 * from SunapiPtz for one channel. GetPtzCaps runs three phases in order: PTZ support, imaging
 * (focus, iris, simple focus) and auxiliary IO. Each phase fetches pages through the shared page
 * retriever, parses them with SunapiXmlExplorer and hands the parsed nodes to base-class Update
 * methods. One ResponseMsg is shared by every fetch, so its status is reset between phases.
 * Autorun and iris support are updated through the m_autorun and m_iris helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using SunapiCommon;
using SunapiCommon.Http;
using SunapiCommon.Ptz;

namespace SamsungUnitDriver.Ptz
{
    internal class SamsungSunapiPtz : SunapiPtz
    {
        /// <summary>
        /// The base constructor takes unitInfo before dispatcherQueue, so those two arguments are
        /// forwarded in swapped order relative to this constructor's parameters.
        /// </summary>
        public SamsungSunapiPtz(DispatcherQueue dispatcherQueue, SunapiUnitInfo unitInfo, int channelNb, bool useNormalizedSpeed, SunapiHttpPageRetriever pageRetriever) :
            base(unitInfo, dispatcherQueue, channelNb, useNormalizedSpeed, pageRetriever)
        {
        }

        /// <summary>
        /// Each phase runs as a nested task that finishes before the next line continues. A phase
        /// that ends early only logs, so later phases still run, and any flag it would have set
        /// keeps its earlier value.
        /// </summary>
        public override IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps: Enter.");

            yield return new SafeIterativeTask(() => GetPtzCaps_PTZSupport(responseMsg));

            // Each phase tests responseMsg.IsOk() after its fetches. Resetting here keeps a non-OK
            // status left by the previous phase from being read as a failure of this phase.
            responseMsg.ResetToOkStatus();
            yield return new SafeIterativeTask(() => GetPtzCaps_Imaging(responseMsg));

            // This must come after both earlier phases, because autorun support is set in the
            // PTZ-support phase and the focus and iris flags in the imaging phase. Computing it
            // earlier would combine stale values.
            IsSpecificCommandsSupported = IsAutoRunSupported || IsAutoFocusSupported || IsManualFocusSupported || IsOneShotAutoFocusSupported || IsAutoIrisSupported || IsManualIrisSupported;

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps: Exit.");

            // The same reset is done before the auxiliary phase, so the status left in responseMsg
            // at the end reflects only the IO fetch.
            responseMsg.ResetToOkStatus();
            yield return new SafeIterativeTask(() => GetPtzCaps_Aux(responseMsg));

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps: Exit.");
        }

        /// <summary>
        /// Fetches three pages and tolerates every failure. Each error is only logged and parsing
        /// is still attempted; null checks on the SunapiXmlExplorer.Build results decide which
        /// updates run.
        /// </summary>
        private IEnumerator<ITask> GetPtzCaps_Imaging(ResponseMsg responseMsg)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_Imaging: Enter.");

            SunapiAttributesRequestMsg requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "image");

            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var errorMsg = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("SamsungSunapiPtz::GetPtzCaps_Imaging: Could not retrieve image cgi. {0}", errorMsg));
            }

            // This is built even when the fetch failed. A null result only disables the focus and
            // iris update below.
            var imageExplorer = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
            if (imageExplorer == null)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_Imaging: Couldn't parse image cgi page.");
            }

            requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "attributes/PTZSupport");

            internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var errorMsg = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("SamsungSunapiPtz::GetPtzCaps_Imaging: Could not retrieve PTZSupport. {0}", errorMsg));
            }

            var ptzSupportView = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
            if (ptzSupportView != null && imageExplorer != null)
            {
                // Selects this channel's node under the Support category; with ChannelNumber 0 the
                // query is ./category[@name='Support']/channel[@number='0']. If no such node
                // exists, neither focus nor iris support is updated and nothing is logged.
                var supportView = ptzSupportView.GetElement(String.Format("./category[@name='Support']/channel[@number='{0}']", ChannelNumber));
                if (supportView != null)
                {
                    // Focus flags are set directly from the two nodes, while iris support is
                    // updated through m_iris as a nested task that also receives responseMsg.
                    UpdateFocusSupport(supportView, imageExplorer);
                    yield return new SafeIterativeTask(() => m_iris.UpdateIrisSupport(responseMsg, imageExplorer));
                }
            }
            else
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_Imaging: Couldn't parse focus and iris support.");
            }

            // Simple focus is defined  only in "Image/Support".
            requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "attributes/Image/Support/");

            internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var errorMsg = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("SamsungSunapiPtz::GetPtzCaps_Imaging: Could not retrieve PTZSupport. {0}", errorMsg));
            }

            var imageSupport = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
            if (imageSupport != null)
            {
                bool isSimple;
                // IsSimpleFocusSupported is assigned only when the SimpleFocus attribute for this
                // channel is found and read as a bool; otherwise it keeps its previous value.
                if (imageSupport.GetAttributeValue(String.Format("./channel[@number='{0}']/attribute[@name='SimpleFocus']", ChannelNumber), out isSimple))
                {
                    IsSimpleFocusSupported = isSimple;
                }
            }
            else
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_Imaging: Couldn't parse focus and iris support.");
            }


            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_Imaging: Exit.");
        }

        /// <summary>
        /// Any failed fetch, unparsed page or missing node up to the channel check ends the method,
        /// so none of the PTZ capability updates run. After that check, only the ptzconfig fetch is
        /// allowed to fail without stopping it.
        /// </summary>
        private IEnumerator<ITask> GetPtzCaps_PTZSupport(ResponseMsg responseMsg)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_PTZSupport: Enter.");

            SunapiAttributesRequestMsg requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "attributes/PTZSupport");
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var errorMsg = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("Could not retrieve PTZSupport. {0}", errorMsg));
                yield break;
            }

            var ptzSupportView = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
            if (ptzSupportView == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps: ptzSupport is null.");
                yield break;
            }

            // Both the Support and the Limit node for this channel must exist; missing either one
            // ends the phase.
            var supportChannel = ptzSupportView.GetElement(String.Format("./category[@name='Support']/channel[@number='{0}']", ChannelNumber));
            if (supportChannel == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps: supportChannel is null.");
                yield break;
            }

            var limitChannel = ptzSupportView.GetElement(String.Format("./category[@name='Limit']/channel[@number='{0}']", ChannelNumber));
            if (limitChannel == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps: limitChannel is null.");
                yield break;
            }

            // IMPORANT NOTE: supportChannel.GetChannelNumber() and limitChannel.GetChannelNumber()
            // are not limited to 4 streams when the device is in quad camera mode. Therefore, the support and max limits
            // are not given for all channels. e.g there is no info about channels '1' or '2' when the device is in quad mode;).
            // Fortunately ptzcontrol cgi is not channel based. It supports the 4 quad streams...

            requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "ptzcontrol");

            internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var errorMsg = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("Could not retrieve PTZControl cgi. {0}", errorMsg));
                yield break;
            }

            // This result is not checked for null here; it is tested only after the autorun step,
            // where a null skips the control-based updates.
            var ptzcontrol = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));

            // Continue with PTZ supports.
            int view_support_number, view_limit_number;
            // Both number attributes must read as integers, agree with each other and equal
            // ChannelNumber; otherwise the method exits without setting any PTZ capability.
            if (!supportChannel.GetAttribute("number", out view_support_number) || !limitChannel.GetAttribute("number", out view_limit_number) || view_support_number != view_limit_number || ChannelNumber != view_support_number)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_PTZSupport: Exit.");
                yield break; // Unsupported camera or channel.
            }

            // These three updates need only the Support node and run before the ptzconfig fetch,
            // so they stay in effect even if that fetch fails.
            UpdatePtzPositionSupport(supportChannel);
            UpdateContinuousPtzSupport(supportChannel);
            UpdateHomePositionSupport(supportChannel);

            // WiseNet III.. autorun has been moved to its own complex node "attributes/PTZConfig"
            requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "ptzconfig");

            internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            // The test is inverted here compared with the other fetches, so a ptzconfig failure
            // only logs and the method carries on.
            if (responseMsg.IsOk() && !internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var ptzConfig = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
                // ptzConfig is null when the page fails to parse; the null-conditional sends that
                // case into the missing-submenu log instead of throwing.
                var autorunXmlExplorer = ptzConfig?.GetElement("./submenu[@name='autorun']");
                if (autorunXmlExplorer != null)
                    yield return new SafeIterativeTask(() => m_autorun.UpdateAutoRunSupport(responseMsg, supportChannel, autorunXmlExplorer));
                else
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_PTZSupport: Could not retrieve autorun submenu.");
            }
            else
            {
                var errorMsg = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("SamsungSunapiPtz::GetPtzCaps_PTZSupport: Could not retrieve PTZconfig cgi. {0}", errorMsg));
            }

            // These updates read both the channel's Support node and the ptzcontrol page, and are
            // skipped as a group when that page did not parse.
            if (ptzcontrol != null)
            {
                UpdateAbsolutePtzSupport(supportChannel, ptzcontrol);
                UpdateRelativePtzSupport(supportChannel, ptzcontrol);
                UpdatePresetSupport(supportChannel, ptzcontrol);
                UpdatePatternSupport(supportChannel, ptzcontrol);
                UpdatePresetTourSupport(supportChannel, ptzcontrol);
            }
            else
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_PTZSupport: Couldn't parse ptz control page.");
            }

            // With normalized speed the pan, tilt and zoom ranges are fixed at -100 to 100 rather
            // than read from the ptzcontrol page.
            if (!m_useNormalizedSpeed)
                UpdatePtzSpeedLimits(ptzcontrol);
            else
            {
                // sunapi spec says -100 to 100, but turns out 100 is fastest speed the unit can accept. -100 is accepted as valid value, but the device will treat it like -99.
                TiltSpeedMin = ZoomSpeedMin = PanSpeedMin = -100;
                TiltSpeedMax = ZoomSpeedMax = PanSpeedMax = 100;
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps_PTZSupport: Exit.");
        }

        /// <summary>
        /// IO support is read from the whole Support and Limit categories, not from a channel node.
        /// Any failed step ends the phase without calling UpdateAuxSupport.
        /// </summary>
        private IEnumerator<ITask> GetPtzCaps_Aux(ResponseMsg responseMsg)
        {
            SunapiAttributesRequestMsg requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "attributes/IO");
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                var errorMsg = internalResponseMsg.Params.GetValue(SunapiMsgParam.ErrorDetails) ?? responseMsg.ResponseParams.StatusDetails;
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, string.Format("Could not retrieve IO. {0}", errorMsg));
                yield break;
            }

            SunapiXmlExplorer ioSupport = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));
            if (ioSupport == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SamsungSunapiPtz::GetPtzCaps: ioSupport is null.");
                yield break;
            }

            var supportChannel = ioSupport.GetElement("./category[@name='Support']");
            if (supportChannel == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAuxSupport: supportChannel is null.");
                yield break;
            }

            var limitChannel = ioSupport.GetElement("./category[@name='Limit']");
            if (limitChannel == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAuxSupport: limitChannel is null.");
                yield break;
            }

            UpdateAuxSupport(supportChannel, limitChannel);
        }
    }
}
