/*
 * Exposes the PTZ capabilities and PTZ commands of one channel of a SUNAPI unit, and talks to the
 * unit through HTTP CGI requests made by a SunapiHttpPageRetriever. GetPtzCaps has to run before
 * any command. It fetches the attributes page and the ptzcontrol, image and ptzconfig CGI
 * description pages, then fills the support flags, numeric ranges and speed limits that every
 * command path reads. ExecutePtzCommand, ExecuteGetPosition and ExecuteEncoderCommand check those
 * flags and dispatch to Do... iterators, each of which builds a parameter list and yields
 * GetWebPage tasks on the CCR dispatcher. Iris and autorun work goes to the SunapiIris and
 * SunapiAutorun helpers, while continuous moves, patterns and preset tours keep shared state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Cameras.Common.Driver.Sunapi;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using SunapiCommon.Http;

namespace SunapiCommon.Ptz
{
    /// <summary>
    /// PTZ driver object for a single channel. Nearly all public capability properties start at
    /// their defaults (false or zero) and only take real values once GetPtzCaps has parsed the
    /// unit's pages. Any command issued before that is refused by the support checks, or falls
    /// outside the zero-sized ranges.
    /// </summary>
    public class SunapiPtz : IPtz, IDisposable
    {
        /// <summary>
        /// Format strings for the warnings logged when a command is refused. The first takes a
        /// PTZSpecificCommandCode and the second takes a CommandType, and both are filled with
        /// String.Format at the refusal sites in ExecutePtzCommand.
        /// </summary>
        private const string SpecificCommandDebugMsgFormat = "SunapiPtz::ExecutePtzCommand: Cannot execute SpecificCommand_{0} since it is not supported.";
        private const string PtzCommandDebugMsgFormat = "SunapiPtz::ExecutePtzCommand: Cannot execute {0} since it is not supported.";

        /// <summary>
        /// Sends every request this class makes. The constructor creates a new retriever when none
        /// is passed in, so this field is never null after construction.
        /// </summary>
        protected SunapiHttpPageRetriever m_pageRetriever;
        protected readonly UnitInfo m_unitInfo;

        public int ChannelNumber { get; protected set; }
        public bool IsAbsolutePositionSupported { get; protected set; }
        public bool IsAbsolutePanTiltSupported { get; protected set; }
        public bool IsAbsoluteZoomSupported { get; protected set; }
        public bool IsAutoFocusSupported { get; set; }
        public bool IsSpecificCommandsSupported { get; protected set; }
        public bool IsManualFocusSupported { get; protected set; }
        public bool IsSimpleFocusSupported { get; protected set; }
        public bool IsOneShotAutoFocusSupported { get; protected set; }
        public bool IsAutoRunSupported { get { return m_autorun.IsAutoRunSupported; } }
        public AutoRunCaps AutoRunXmlCaps { get { return m_autorun.AutoRunCaps; } set { m_autorun.AutoRunCaps = value; } }
        public AutoRunConfig AutoRunXmlConfig { get { return m_autorun.AutoRunConfig; } }
        public bool IsFocusSupported { get; protected set; }

        /// <summary>
        /// When true, the speed limits are fixed at -100..100 and caller speeds skip range
        /// conversion. Every continuous request also carries NormalizedSpeed=True, so the unit
        /// reads the speeds on that scale.
        /// </summary>
        protected readonly bool m_useNormalizedSpeed;
        public bool IsIrisSupported { get { return m_iris.IsIrisSupported; } }
        public bool IsAutoIrisSupported { get { return m_iris.IsAutoIrisSupported; } }
        public bool IsManualIrisSupported { get { return m_iris.IsManualIrisSupported; } }
        /// <summary>
        /// Iris and autorun state lives in these helpers. The IsIris..., IsAutoRunSupported and
        /// AutoRunXml... properties above only forward to them, so they are true only after the
        /// helpers' own Update... calls in GetPtzCaps.
        /// </summary>
        protected SunapiIris m_iris;
        protected SunapiAutorun m_autorun;

        public bool IsGetPositionSupported { get; protected set; }
        public bool IsPanTiltSupported { get; protected set; }
        public bool IsPresetSupported { get; protected set; }
        public bool IsPtzSupported { get; protected set; }
        public bool IsRelativePositionSupported { get; protected set; }
        public bool IsRelativePanTiltSupported { get; protected set; }
        public bool IsRelativeZoomSupported { get; protected set; }
        public bool IsUnknownSpaceSupported { get; protected set; }
        public bool IsZoomSupported { get; protected set; }
        public bool IsPatternSupported { get; protected set; }
        public bool IsPresetTourSupported { get; protected set; }
        public bool IsOsdMenuOnSupported { get; protected set; }
        public bool IsOsdMenuOffSupported { get; protected set; }
        public bool IsOsdMenuUpSupported { get; protected set; }
        public bool IsOsdMenuDownSupported { get; protected set; }
        public bool IsOsdMenuRightSupported { get; protected set; }
        public bool IsOsdMenuLeftSupported { get; protected set; }
        public bool IsOsdMenuEnterSupported { get; protected set; }
        public bool IsOsdMenuPreviousSupported { get; protected set; }
        public bool IsOsdMenuSupported { get; protected set; }
        public bool IsAuxSupported { get; protected set; }
        public bool IsHomePositionSupported { get; protected set; }
        /// <summary>
        /// Presets are numbered from PresetBase, and DoPreset accepts PresetBase up to PresetBase +
        /// MaxNbPresets - 1. Both values are read from the min and max of the Preset parameter in
        /// the ptzcontrol page.
        /// </summary>
        public int MaxNbPresets { get; protected set; }
        public int PresetBase { get; protected set; }
        public float PanMax { get; protected set; }
        public float PanMin { get; protected set; }
        public int PanSpeedMax { get; protected set; }
        public int PanSpeedMin { get; protected set; }
        public float TiltMax { get; protected set; }
        public float TiltMin { get; protected set; }
        public int TiltSpeedMax { get; protected set; }
        public int TiltSpeedMin { get; protected set; }
        public float ZoomMax { get; protected set; }
        public float ZoomMin { get; protected set; }
        public int ZoomSpeedMax { get; protected set; }
        public int ZoomSpeedMin { get; protected set; }
        public bool IsTraceMemorizing { get; protected set; }
        public bool IsPatternRunning { get; protected set; }
        public bool IsPresetTourRunning { get; protected set; }
        public int CurrentTrace { get; protected set; }
        public int MaxNbPattern { get; protected set; }
        public int PatternBase { get; protected set; }
        /// <summary>
        /// Preset tours expose a base and a count derived from the inclusive group range parsed
        /// from the ptzcontrol page. Both read as 0 while tours are unsupported.
        /// </summary>
        public int PresetTourBase { get { return IsPresetTourSupported ? PresetTourMin : 0; } }
        /// <summary>
        /// Worked example: PresetTourMin 1 and PresetTourMax 6 give 6 + 1 - 1 = 6 tours numbered
        /// from 1.
        /// </summary>
        public int MaxNbPresetTour { get { return IsPresetTourSupported ? PresetTourMax + 1 - PresetTourMin : 0; } }
        /// <summary>
        /// Raw inclusive group bounds. DoStartPresetTourCommand validates against them directly,
        /// and DoStopPresetTourCommand loops over them when no tour is known to be running.
        /// </summary>
        private int PresetTourMin;
        private int PresetTourMax;
        public int MaxNbAux { get; protected set; }
        /// <summary>
        /// Auxiliary outputs are always numbered from 1. DoAuxCommand therefore accepts 1 up to
        /// MaxNbAux.
        /// </summary>
        public int AuxBase { get { return 1; } }
        public float RelativePanMin { get; protected set; }
        public float RelativePanMax { get; protected set; }
        public float RelativeTiltMin { get; protected set; }
        public float RelativeTiltMax { get; protected set; }
        public float RelativeZoomMin { get; protected set; }
        public float RelativeZoomMax { get; protected set; }
        public int CurrentGroup { get; protected set; }
        /// <summary>
        /// Last requested continuous speeds, one per axis. Every continuous request sends all
        /// three, so a zoom start keeps an ongoing pan and tilt, and a pan/tilt stop keeps an
        /// ongoing zoom.
        /// </summary>
        private int m_panSpeed;
        private int m_tiltSpeed;
        private int m_zoomSpeed;

        private bool m_isDisposed;

        /// <summary>
        /// Stores the channel and speed mode, then builds the iris and autorun helpers for the same
        /// channel. CurrentTrace and CurrentGroup start at -1, which the pattern and preset tour
        /// code treat as "none".
        /// </summary>
        public SunapiPtz(UnitInfo unitInfo, DispatcherQueue dispatcherQueue, int channelNb, bool useNormalizedSpeed, SunapiHttpPageRetriever pageRetriever = null)
        {
            m_unitInfo = unitInfo;
            ChannelNumber = channelNb;
            m_useNormalizedSpeed = useNormalizedSpeed;
            // Falls back to a fresh retriever when the optional argument is omitted.
            m_pageRetriever = pageRetriever ?? new SunapiHttpPageRetriever();
            m_iris = new SunapiIris(m_unitInfo, dispatcherQueue, channelNb, pageRetriever);
            m_autorun = new SunapiAutorun(m_unitInfo, channelNb, pageRetriever);

            CurrentTrace = -1;
            CurrentGroup = -1;
        }

        /// <summary>
        /// Standard dispose pattern. The object is released and the finalizer call suppressed,
        /// although the class declares no finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs its body only once thanks to m_isDisposed, so repeated Dispose calls are harmless.
        /// Of the owned objects only the iris helper is disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    m_iris.Dispose();
                }
                m_isDisposed = true;
            }
        }

        #region public methods

        /// <summary>
        /// Fetches four attribute pages in a fixed order (attributes, ptzcontrol, image, ptzconfig)
        /// into explorers. It then hands the attributes explorer and a combined CGI explorer to the
        /// overload that actually sets the capabilities. If a page arrives but cannot be parsed,
        /// the method stops at once with InvalidResponseFromUnit and no capability is updated. If a
        /// fetch fails, its explorer stays null and the next fetch still runs.
        /// </summary>
        public virtual IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::GetPtzCaps: Enter.");
            var requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "attributes");
            SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();

            SunapiXmlExplorer attributes = null;
            SunapiXmlExplorer cgis = null;
            SunapiXmlExplorer ptzControlCgi = null;
            SunapiXmlExplorer imageCgi = null;
            SunapiXmlExplorer ptzConfigCgi = null;

            // Each fetch is yielded so the dispatcher runs the HTTP exchange before the status
            // check below reads responseMsg.
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (responseMsg.IsOk())
            {
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/attributes file...");
                attributes = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));

                if (attributes == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Failed to parse attributes page.");
                    yield break;
                }
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/attributes file completed.");
            }
            // A new request and response object is built for each page. Reusing the previous
            // internalResponseMsg would let values from the earlier page leak into this one's
            // parse.
            requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "ptzcontrol");
            internalResponseMsg = new SunapiHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            
            if (responseMsg.IsOk())
            {
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/ptzcontrol file...");
                ptzControlCgi = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));

                if (ptzControlCgi == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Failed to parse attributes page.");
                    yield break;
                }
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/ptzcontrol file completed.");
            }
            requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "image");
            internalResponseMsg = new SunapiHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            if (responseMsg.IsOk())
            {
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/image file...");
                imageCgi = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));

                if (imageCgi == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Failed to parse attributes page.");
                    yield break;
                }
                
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/image file completed.");
            }
            requestMsg = new SunapiAttributesRequestMsg(m_unitInfo.ConnectParams, "ptzconfig");
            internalResponseMsg = new SunapiHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            // Unlike the other pages, ptzconfig is also skipped when the unit answers with an
            // error code. That leaves ptzConfigCgi null and autorun support unset, without failing
            // the whole capability read.
            if (responseMsg.IsOk() && !internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/ptzconfig file...");
                ptzConfigCgi = SunapiXmlExplorer.Build(internalResponseMsg.Params.GetValue(SunapiMsgParam.Attributes));

                if (ptzConfigCgi == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "Failed to parse attributes page.");
                    yield break;
                }
                
                DebugTrace.Info("Sunapi PTZ", m_unitInfo.Guid, "Sunapi Ptz GetPtzCaps:: Parsing attributes.cgi/ptzconfig file completed.");
            }

            // Merges the three CGI description pages under one "cgis" element. The second overload
            // can then find each one by a ./cgi[@name='...'] path, and a page that was not fetched
            // simply yields no match there.
            cgis = SunapiXmlExplorer.BuildPartial("cgis", new[] { ptzControlCgi, imageCgi, ptzConfigCgi });
            yield return new SafeIterativeTask(() => GetPtzCaps(responseMsg, attributes, cgis));
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::GetPtzCaps: Exit.");
        }

        /// <summary>
        /// Sets every capability from already parsed explorers. With either explorer null it only
        /// logs an error and returns, leaving all flags as they were. Per-channel PTZ parts run
        /// only when the Support and Limit entries for ChannelNumber agree. Aux, focus, iris and
        /// simple focus parts run regardless.
        /// </summary>
        public IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributesExplorer, SunapiXmlExplorer cgiExplorer)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::GetPtzCaps: Enter.");
            SunapiXmlExplorer supportChannels = null;

            if (attributesExplorer == null || cgiExplorer == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::GetPtzCaps: attributesExplorer or cgiExplorer is null.");
                yield break;
            }

            // Both lookups use XPath on the PTZSupport group and select the channel element whose
            // number attribute equals ChannelNumber. For channel 0 the selector ends in
            // channel[@number='0'].
            supportChannels = attributesExplorer.GetElement(String.Format("./group[@name='PTZSupport']/category[@name='Support']/channel[@number='{0}']", ChannelNumber));
            SunapiXmlExplorer limitChannels = attributesExplorer.GetElement(String.Format("./group[@name='PTZSupport']/category[@name='Limit']/channel[@number='{0}']", ChannelNumber));

            // The IO group is not per channel, so aux support is read from the whole Support and
            // Limit categories.
            SunapiXmlExplorer ioSupportChannels = attributesExplorer.GetElement("./group[@name='IO']/category[@name='Support']");
            SunapiXmlExplorer ioLimitChannels = attributesExplorer.GetElement("./group[@name='IO']/category[@name='Limit']");


            int channelSupport;
            int channelLimit;
            // The PTZ flags are set only when both channel elements exist, both number attributes
            // parse, and they equal each other and ChannelNumber. Otherwise IsPtzSupported stays
            // false and ExecutePtzCommand refuses every command.
            if (supportChannels != null && limitChannels != null &&
                supportChannels.GetAttribute("number", out channelSupport) &&
                limitChannels.GetAttribute("number", out channelLimit) &&
                channelSupport == channelLimit && ChannelNumber == channelSupport)
            {
                UpdatePtzPositionSupport(supportChannels);
                UpdateContinuousPtzSupport(supportChannels);
                UpdateHomePositionSupport(supportChannels);

                // Autorun support is read only when the ptzconfig page was fetched and has an
                // autorun submenu. It is yielded because the autorun helper is itself an iterator.
                var autorunXmlExplorer = cgiExplorer.GetElement("./cgi[@name='ptzconfig']/submenu[@name='autorun']");
                if (autorunXmlExplorer != null)
                {
                    yield return new SafeIterativeTask(() => m_autorun.UpdateAutoRunSupport(responseMsg, supportChannels, autorunXmlExplorer));
                }
                var ptzControlXmlExplorer = cgiExplorer.GetElement("./cgi[@name='ptzcontrol']");
                if (ptzControlXmlExplorer != null)
                {
                    UpdateAbsolutePtzSupport(supportChannels, ptzControlXmlExplorer);
                    UpdateRelativePtzSupport(supportChannels, ptzControlXmlExplorer);
                    UpdatePresetSupport(supportChannels, ptzControlXmlExplorer);
                    UpdatePatternSupport(supportChannels, ptzControlXmlExplorer);
                    UpdatePresetTourSupport(supportChannels, ptzControlXmlExplorer);
                }
                else
                {
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::GetPtzCaps: Couldn't parse ptz control page.");
                }

                // The speed limits come from the continuous control parameters unless normalized
                // speed is on. In that case they are pinned to -100..100 so the clamps in
                // DoPanTiltMove and DoZoomMove match the scale sent to the unit. When the
                // ptzcontrol page is missing, UpdatePtzSpeedLimits logs and keeps the old limits.
                if (m_useNormalizedSpeed == false) UpdatePtzSpeedLimits(ptzControlXmlExplorer);
                else
                {
                    const int speed = 100;
                    TiltSpeedMax = ZoomSpeedMax = PanSpeedMax = speed;
                    TiltSpeedMin = ZoomSpeedMin = PanSpeedMin = -speed;
                }

            }

            // Aux support runs even for channels whose PTZ entries did not match, since it reads
            // the unit-wide IO group.
            UpdateAuxSupport(ioSupportChannels, ioLimitChannels);

            var imageExplorer = cgiExplorer.GetElement("./cgi[@name='image']");
            if (imageExplorer != null)
            {
                // Focus flags need the channel's PTZ support element, but only its presence. Iris
                // support is read from the image page whether or not that element exists.
                if (supportChannels != null) UpdateFocusSupport(supportChannels, imageExplorer);
                yield return new SafeIterativeTask(() => m_iris.UpdateIrisSupport(responseMsg, imageExplorer));
            }
            else
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::GetPtzCaps: Couldn't parse image attributes page.");
            }

            // Computed after the focus, iris and autorun updates because it reads their results.
            // SpecificCommand requests are dropped unless at least one of those features is
            // present.
            IsSpecificCommandsSupported = IsAutoFocusSupported || IsManualFocusSupported || IsOneShotAutoFocusSupported ||
                                          m_iris.IsAutoIrisSupported || m_iris.IsManualIrisSupported || IsAutoRunSupported;

            //SimpleFocus Support
            bool simpleFocusSupported = false;
            // SimpleFocus comes from the Image group for this channel. IsSimpleFocusSupported
            // changes only when the attribute is found and parses, otherwise it keeps its previous
            // value.
            if (attributesExplorer.GetAttributeValue(String.Format("./group[@name='Image']/category[@name='Support']/channel[@number='{0}']/attribute[@name='SimpleFocus']", ChannelNumber), out simpleFocusSupported)) IsSimpleFocusSupported = simpleFocusSupported;

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::GetPtzCaps: Exit.");
        }
        /// <summary>
        /// Forwards an autorun configuration to the autorun helper. It does nothing when the unit
        /// reported no autorun support, and leaves responseMsg untouched in that case.
        /// </summary>
        public IEnumerator<ITask> SetSpecificConfig(ResponseMsg responseMsg, AutoRunConfig specificPtzXmlConfig)
        {
            if (m_autorun.IsAutoRunSupported)
            {
                yield return new SafeIterativeTask(() => m_autorun.SetConfig(responseMsg, specificPtzXmlConfig));
            }
        }

        #endregion


        #region protected methods

        /// <summary>
        /// Reads the Continuous.Pan/Tilt/Zoom flags of the channel. An attribute that cannot be
        /// read only logs a warning, and the out value left by the explorer is then used as the
        /// flag.
        /// </summary>
        protected void UpdateContinuousPtzSupport(SunapiXmlExplorer ptzSupportsExplorer)
        {
            bool panSupported;
            if (!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Continuous.Pan']", out panSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateContinuousPtzSupport: Unit does not support Continuous.Pan.");
            bool tiltSupported;
            if (!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Continuous.Tilt']", out tiltSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateContinuousPtzSupport: Unit does not support Continuous.Tilt.");
            bool zoomSupported;
            if (!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Continuous.Zoom']", out zoomSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateContinuousPtzSupport: Unit does not support Continuous.Zoom.");

            // Pan and tilt count as one capability, so both must be present. For example, pan
            // true, tilt false and zoom true give IsPanTiltSupported false, IsZoomSupported true
            // and IsPtzSupported true.
            IsPanTiltSupported = panSupported && tiltSupported;
            IsZoomSupported = zoomSupported;
            IsPtzSupported = IsPanTiltSupported || IsZoomSupported;
        }

        protected void UpdateHomePositionSupport(SunapiXmlExplorer ptzSupportsExplorer)
        {
            bool homeSupported;
            if (!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Continuous.Pan']", out homeSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateHomePositionSupport: Unit does not support Home.");
             
            IsHomePositionSupported = homeSupported;
        }

        /// <summary>
        /// Sets IsFocusSupported from Continuous.Focus and raises the auto, manual and one-shot
        /// flags from the Mode values the image page allows for focus set. The mode flags are only
        /// ever set to true here, so a later call never clears a flag raised earlier.
        /// </summary>
        protected void UpdateFocusSupport(SunapiXmlExplorer ptzSupportsExplorer, SunapiXmlExplorer imageXmlExplorer)
        {
            var focusSupported = false;
            if(ptzSupportsExplorer != null && !ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Continuous.Focus']", out focusSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateFocusSupport: Unit does not support Continuous.Focus.");
           
            IsFocusSupported = focusSupported;

            if(imageXmlExplorer == null) return;

            // Each entry's text is parsed as a FocusMode ignoring case. Entries naming other
            // modes, or unparsable entries, are skipped.
            foreach (var modeElement in imageXmlExplorer.GetElements("./submenu[@name='focus']/action[@name='set']/parameter[@name='Mode']/dataType/enum/entry"))
            {
                string value;
                modeElement.GetAttributeValue(".", out value);
                FocusMode mode;
                if (Enum.TryParse(value, true, out mode))
                {
                    switch (mode)
                    {
                        case FocusMode.Auto:
                            IsAutoFocusSupported = true;
                            break;
                        case FocusMode.Manual:
                            IsManualFocusSupported = true;
                            break;
                        case FocusMode.OneShotAutoFocus:
                            IsOneShotAutoFocusSupported = true;
                            break;
                    } 
                }
            }
        }
        /// <summary>
        /// Sets the absolute move flags from Absolute.Pan/Tilt/Zoom and reads the float ranges of
        /// the absolute control parameters. It does nothing but log when either explorer is null.
        /// </summary>
        protected void UpdateAbsolutePtzSupport(SunapiXmlExplorer ptzSupportsExplorer, SunapiXmlExplorer ptzControlXmlExplorer)
        {
            if (ptzSupportsExplorer == null || ptzControlXmlExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAbsolutePtzSupport: ptzSupportsExplorer or ptzControlXmlExplorer is null.");
                return;
            }

            bool panSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Absolute.Pan']", out panSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAbsolutePtzSupport: Unit does not support Absolute.Pan.");
            bool tiltSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Absolute.Tilt']", out tiltSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAbsolutePtzSupport: Unit does not support Absolute.Tilt.");
            bool zoomSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Absolute.Zoom']", out zoomSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAbsolutePtzSupport: Unit does not support Absolute.Zoom.");

            IsAbsolutePanTiltSupported = panSupported && tiltSupported;
            IsAbsoluteZoomSupported = zoomSupported;
            IsAbsolutePositionSupported = (IsAbsolutePanTiltSupported || IsAbsoluteZoomSupported);

            // All six bounds are written whether or not each GetAttribute call succeeds, so a
            // missing bound takes whatever value the out parameter was given. DoAbsoluteMove then
            // fits requested values into these ranges.
            var absoluteControlXmlExplorer = ptzControlXmlExplorer.GetElement("./submenu[@name='absolute']/action[@name='control']");
            if(absoluteControlXmlExplorer != null)
            {
                float min;
                absoluteControlXmlExplorer.GetAttribute("./parameter[@name='Pan']/dataType/float", "min", out min);
                float max;
                absoluteControlXmlExplorer.GetAttribute("./parameter[@name='Pan']/dataType/float", "max", out max);
                float tiltmin;
                absoluteControlXmlExplorer.GetAttribute("./parameter[@name='Tilt']/dataType/float", "min", out tiltmin);
                float tiltmax;
                absoluteControlXmlExplorer.GetAttribute("./parameter[@name='Tilt']/dataType/float", "max", out tiltmax);
                float zoommin;
                absoluteControlXmlExplorer.GetAttribute("./parameter[@name='Zoom']/dataType/float", "min", out zoommin);
                float zoommax;
                absoluteControlXmlExplorer.GetAttribute("./parameter[@name='Zoom']/dataType/float", "max", out zoommax);
                PanMin = min;
                PanMax = max;
                TiltMin = tiltmin;
                TiltMax = tiltmax;
                ZoomMax = zoommax;
                ZoomMin = zoommin;
            }
        }

        /// <summary>
        /// Sets the relative move flags from the Relative.* attributes. Unlike the absolute
        /// version, each bound is overwritten only when its attribute is actually read.
        /// </summary>
        protected void UpdateRelativePtzSupport(SunapiXmlExplorer ptzSupportsExplorer, SunapiXmlExplorer ptzControlXmlExplorer)
        {
            if (ptzSupportsExplorer == null || ptzControlXmlExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateRelativePtzSupport: ptzSupportsExplorer or ptzControlXmlExplorer is null.");
                return;
            }

            bool panSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Relative.Pan']", out panSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateRelativePtzSupport: Unit does not support Relative.Pan.");
            bool tiltSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Relative.Tilt']", out tiltSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateRelativePtzSupport: Unit does not support Relative.Tilt.");
            bool zoomSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Relative.Zoom']", out zoomSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateRelativePtzSupport: Unit does not support Relative.Zoom.");

            IsRelativePanTiltSupported = panSupported && tiltSupported;
            IsRelativeZoomSupported = zoomSupported;
            IsRelativePositionSupported = IsRelativePanTiltSupported || IsRelativeZoomSupported;

            // These bounds are used by DoRelativeMove to fit the requested offsets before sending.
            var relativeControlXmlExplorer = ptzControlXmlExplorer.GetElement("./submenu[@name='relative']/action[@name='control']");
            if(relativeControlXmlExplorer != null)
            {
                float val;
                if (relativeControlXmlExplorer.GetAttribute("./parameter[@name='Pan']/dataType/float", "max", out val)) RelativePanMax = val;
                if (relativeControlXmlExplorer.GetAttribute("./parameter[@name='Pan']/dataType/float", "min", out val)) RelativePanMin = val;
                if (relativeControlXmlExplorer.GetAttribute("./parameter[@name='Tilt']/dataType/float", "max", out val)) RelativeTiltMax = val;
                if (relativeControlXmlExplorer.GetAttribute("./parameter[@name='Tilt']/dataType/float", "min", out val)) RelativeTiltMin = val;
                if (relativeControlXmlExplorer.GetAttribute("./parameter[@name='Zoom']/dataType/float", "max", out val)) RelativeZoomMax = val;
                if (relativeControlXmlExplorer.GetAttribute("./parameter[@name='Zoom']/dataType/float", "min", out val)) RelativeZoomMin = val;
            }
        }

        /// <summary>
        /// Sets IsGetPositionSupported from the Query.* attributes of the channel.
        /// </summary>
        protected void UpdatePtzPositionSupport(SunapiXmlExplorer ptzSupportsExplorer)
        {
            if (ptzSupportsExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePtzPositionSupport: ptzSupportsExplorer is null.");
                return;
            }

            bool panSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Query.Pan']", out panSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePtzPositionSupport: Unit does not support Query.Pan.");
            bool tiltSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Query.Tilt']", out tiltSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePtzPositionSupport: Unit does not support Query.Tilt.");
            bool zoomSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Query.Zoom']", out zoomSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePtzPositionSupport: Unit does not support Query.Zoom.");
            
            // A position query needs all three axes. If any one is missing or unreadable,
            // ExecuteGetPosition refuses the request.
            IsGetPositionSupported = panSupported && tiltSupported && zoomSupported;
        }

        /// <summary>
        /// Reads the Preset attribute and the min and max of the Preset control parameter.
        /// PresetBase, MaxNbPresets and IsPresetSupported change only when the preset control
        /// element exists, so without it they keep their previous values.
        /// </summary>
        protected void UpdatePresetSupport(SunapiXmlExplorer ptzSupportsExplorer, SunapiXmlExplorer ptzControlXmlExplorer)
        {
            if (ptzSupportsExplorer == null || ptzControlXmlExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePresetSupport: ptzSupportsExplorer or ptzControlXmlExplorer is null.");
                return;
            }

            bool presetSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Preset']", out presetSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePresetSupport: Unit does not support Preset.");

            var presetControlXmlExplorer = ptzControlXmlExplorer.GetElement("./submenu[@name='preset']/action[@name='control']");
            if(presetControlXmlExplorer != null)
            {
                int min;
                if(!presetControlXmlExplorer.GetAttribute("./parameter[@name='Preset']/dataType/int", "min", out min)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePresetSupport: Preset base not specified, set to zero.");
                int max;
                if(!presetControlXmlExplorer.GetAttribute("./parameter[@name='Preset']/dataType/int", "max", out max)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePresetSupport: Maximum number of preset not specified, preset not supported");
                PresetBase = min;
                MaxNbPresets = max;

                // A max of 0 disables presets even when the attribute says they are supported.
                // With min 1 and max 255, DoPreset later accepts 1..255.
                IsPresetSupported = presetSupported && (max != 0);
            }
        }

        /// <summary>
        /// Same structure as UpdatePresetSupport, applied to the Trace attribute and the Trace
        /// control parameter. It fills PatternBase, MaxNbPattern and IsPatternSupported.
        /// </summary>
        protected void UpdatePatternSupport(SunapiXmlExplorer ptzSupportsExplorer, SunapiXmlExplorer ptzControlXmlExplorer)
        {
            if (ptzSupportsExplorer == null || ptzControlXmlExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePatternSupport: ptzSupportsExplorer or ptzControlXmlExplorer is null.");
                return;
            }

            bool traceSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Trace']", out traceSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePatternSupport: Unit does not support Trace.");

            var traceControlXmlExplorer = ptzControlXmlExplorer.GetElement("./submenu[@name='trace']/action[@name='control']");
            if(traceControlXmlExplorer != null)
            {
                int min;
                if(!traceControlXmlExplorer.GetAttribute("./parameter[@name='Trace']/dataType/int", "min", out min)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePatternSupport: Pattern base not specified, set to zero.");
                int max;
                if(!traceControlXmlExplorer.GetAttribute("./parameter[@name='Trace']/dataType/int", "max", out max)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePatternSupport: Maximum number of pattern not specified, pattern not supported");
                PatternBase = min;
                MaxNbPattern = max;

                // For example, min 1 and max 4 give patterns 1..4. Max 0 leaves patterns
                // unsupported.
                IsPatternSupported = traceSupported && max != 0;
            }
        }

        /// <summary>
        /// Reads preset tour (group) support and its inclusive range from the group control action.
        /// Nothing changes when the group control element is absent.
        /// </summary>
        protected void UpdatePresetTourSupport(SunapiXmlExplorer ptzSupportsExplorer, SunapiXmlExplorer ptzControlXmlExplorer)
        {
            if (ptzSupportsExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz:UpdatePresetTourSupport: ptzSupportsExplorer is null.");
                return;
            }
            if (ptzControlXmlExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz:UpdatePresetTourSupport: ptzControlXmlExplorer is null.");
                return;
            }

            var quickViewXmlExplorer = ptzControlXmlExplorer.GetElement("./submenu[@name='group']/action[@name='control']");
            if(quickViewXmlExplorer != null)
            {
                // Tracks whether the Group attribute and both bounds were all read. A single
                // failure makes tours unsupported, even though the bounds are still stored.
                var allparsed = true;
                bool groupSupported;
                if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='Group']", out groupSupported)) 
                {
                    DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePresetTourSupport: Unit does not support PresetTours.");
                    allparsed = false;
                }
                int min;
                if(!quickViewXmlExplorer.GetAttribute("./parameter[@name='Group']/dataType/int", "min", out min)) 
                {
                    DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePresetTourSupport: Preset tour base not specified, set to zero.");
                    allparsed = false;
                }
                int max;
                if(!quickViewXmlExplorer.GetAttribute("./parameter[@name='Group']/dataType/int", "max", out max)) 
                {
                    DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePatternSupport: Maximum number of preset tours not specified, not supported");
                    allparsed = false;
                }
                PresetTourMin = min;
                PresetTourMax = max;

                // The range must also be non-empty. Min 1 and max 6 enable six tours, while min 3
                // and max 2 leave tours disabled.
                IsPresetTourSupported = allparsed && groupSupported && !(PresetTourMax < PresetTourMin);
            }
        }

        /// <summary>
        /// Reads the unit-wide Aux flag and the MaxAux count from the IO Support and Limit
        /// categories. It returns without change when either category is missing.
        /// </summary>
        protected void UpdateAuxSupport(SunapiXmlExplorer ioSupport, SunapiXmlExplorer ioChannel)
        {
            if (ioSupport == null || ioChannel == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAuxSupport: ioExplorer is null.");
                return;
            }

            bool auxSupported;
            if(!ioSupport.GetAttributeValue("./attribute[@name='Aux']", out auxSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAuxSupport: Auxiliaries not supported.");

            int maxAux;
            if(!ioChannel.GetAttributeValue("./attribute[@name='MaxAux']", out maxAux)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateAuxSupport: Auxiliaries not supported. Max auxiliaries set to 0");

            // For example, Aux true with MaxAux 4 gives aux outputs 1..4. MaxAux 0 disables aux
            // but is still stored, so DoAuxCommand then rejects every number.
            IsAuxSupported = auxSupported && maxAux != 0;
            MaxNbAux = maxAux;
        }

        /// <summary>
        /// Reads the OSDMenu.* attributes of the channel into the OSD menu flags.
        /// </summary>
        protected void UpdateOsdMenuSupport(SunapiXmlExplorer ptzSupportsExplorer)
        {
            if (ptzSupportsExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: ptzSupportsExplorer is null.");
                return;
            }

            bool osdMenuOnSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.On']", out osdMenuOnSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.On.");
            bool osdMenuOffSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.Off']", out osdMenuOffSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.Off.");
            bool osdMenuUpSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.Up']", out osdMenuUpSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.Up.");
            bool osdMenuDownSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.Down']", out osdMenuDownSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.Down.");
            bool osdMenuRightSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.Right']", out osdMenuRightSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.Right.");
            bool osdMenuLeftSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.Left']", out osdMenuLeftSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.Left.");
            bool osdMenuSelectSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.Select']", out osdMenuSelectSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.Select.");
            bool osdMenuReturnSupported;
            if(!ptzSupportsExplorer.GetAttributeValue("./attribute[@name='OSDMenu.Return']", out osdMenuReturnSupported)) DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdateOsdMenuSupport: Unit does not support OSDMenu.Return.");

            IsOsdMenuOnSupported = osdMenuOnSupported;
            IsOsdMenuOffSupported = osdMenuOffSupported;
            IsOsdMenuUpSupported = osdMenuUpSupported;
            IsOsdMenuDownSupported = osdMenuDownSupported;
            IsOsdMenuRightSupported = osdMenuRightSupported;
            IsOsdMenuLeftSupported = osdMenuLeftSupported;
            // The unit's Select and Return attributes are exposed as the Enter and Previous
            // capabilities.
            IsOsdMenuEnterSupported = osdMenuSelectSupported;
            IsOsdMenuPreviousSupported = osdMenuReturnSupported;
            IsOsdMenuSupported = IsOsdMenuOnSupported && IsOsdMenuOffSupported && IsOsdMenuUpSupported && IsOsdMenuDownSupported && IsOsdMenuRightSupported && IsOsdMenuEnterSupported && IsOsdMenuPreviousSupported;
        }

        #region ExecuteCommands
        /// <summary>
        /// Queries the current position only when PTZ and position queries are both supported.
        /// Otherwise it logs a warning and leaves responseMsg unchanged, so the caller sees success
        /// and coordinatesXml keeps its old values.
        /// </summary>
        public IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            if (!IsPtzSupported)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecuteGetPosition: PTZ is not supported.");
                yield break;
            }
            if (!IsGetPositionSupported)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecuteGetPosition: Cannot execute GetPosition since it is not supported.");
                yield break;
            }

            yield return new SafeIterativeTask(() => DoGetPosition(responseMsg, coordinatesXml));
        }

        /// <summary>
        /// Handles encoder-level commands, currently only SimpleFocus, which sends focus
        /// Mode=SimpleFocus through the image focus control action. Any other command is ignored.
        /// </summary>
        public IEnumerator<ITask> ExecuteEncoderCommand(ResponseMsg responseMsg, EncoderCommand encoderCommand)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecuteEncoderCommand: Entry.");
            switch (encoderCommand)
            {
                case EncoderCommand.SimpleFocus:
                    {
                        if (IsSimpleFocusSupported)
                        {
                            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecuteEncoderCommand: Executing SimpleFocus.");
                            var paramList = new SunapiValuePairList
                            {
                                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                                SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, InstallationFocusMode.SimpleFocus.ToString())
                            };
                            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Image, SunapiMsgSubmenu.Focus, SunapiMsgAction.Control, paramList);
                            var internalResponseMsg = new SunapiHttpResponseMsg();
                            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
                        }
                        else
                        {
                            DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecuteEncoderCommand: SimpleFocus not supported.");
                        }
                    }
                    break;
            }
            // A failed request is logged, then responseMsg is reset to OK, so callers of this
            // method never see an error status from it.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecuteEncoderCommand: Command execution failed");
                responseMsg.ResetToOkStatus();
            }
        }



        /// <summary>
        /// Single entry point for PTZ commands. It first requires IsPtzSupported, then checks the
        /// matching capability for most command types and yields the matching Do... iterator.
        /// Commands that are refused are only logged and leave responseMsg OK. Any error set along
        /// the way is logged and cleared at the end.
        /// </summary>
        public IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // check if ptz is supported.
            if (!IsPtzSupported)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: PTZ is not supported.");
                yield break;
            }
            switch (sendCommandParams.CommandType)
            {
                case CommandType.StartZoom:
                    {
                        if (!IsZoomSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute StartZoom since it is not supported.");
                            yield break;
                        }
                        yield return new SafeIterativeTask(() => DoZoomMove(responseMsg, sendCommandParams));
                    }
                    break;
                case CommandType.StopZoom:
                    {
                        if (!IsZoomSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute StopZoom since it is not supported.");
                            yield break;
                        }
                        yield return new SafeIterativeTask(() => DoZoomStop(responseMsg));
                    }
                    break;
                case CommandType.OnUnitGotoAbsolutePosition:
                    {
                        if (!IsAbsolutePositionSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute GoToAbsolutePosition since it is not supported.");
                            yield break;
                        }

                        // While a pattern is being memorized, the memorization is stopped first.
                        // The stop request completes before the move is sent, and the same step
                        // precedes the preset, pattern start, memorize and preset tour commands
                        // below.
                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        yield return new SafeIterativeTask(() => DoAbsoluteMove(responseMsg, sendCommandParams));
                    }
                    break;
                case CommandType.GoToRelativePosition:
                    {
                        if (!IsRelativePositionSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute GoToRelativePosition since it is not supported.");
                            yield break;
                        }
                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        yield return new SafeIterativeTask(() => DoRelativeMove(responseMsg, sendCommandParams));
                    }
                    break;
                case CommandType.StartPanTilt:
                    {
                        if (!IsPanTiltSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute StartPanTilt since it is not supported.");
                            yield break;
                        }
                        yield return new SafeIterativeTask(() => DoPanTiltMove(responseMsg, sendCommandParams));
                    }
                    break;

                case CommandType.StopPanTilt:
                    {
                        if (!IsPanTiltSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute StopPanTilt since it is not supported.");
                            yield break;
                        }
                        yield return new SafeIterativeTask(() => DoPanTiltStop(responseMsg));
                    }
                    break;
                case CommandType.OnUnitGotoPresetPosition:
                    {
                        if (!IsPresetSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute GoToPreset since it is not supported.");
                            yield break;
                        }

                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        // The three preset operations share DoPreset and differ only in CGI and
                        // action. Goto uses ptzcontrol/control, set uses ptzconfig/add, and delete
                        // uses ptzconfig/remove.
                        yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, SunapiMsgCgi.PtzControl, SunapiMsgAction.Control));
                    }
                    break;
                case CommandType.OnUnitSetPresetPosition:
                    {
                        if (!IsPresetSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute SetPreset since it is not supported.");
                            yield break;
                        }

                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, SunapiMsgCgi.PtzConfig, SunapiMsgAction.Add));
                    }
                    break;
                case CommandType.OnUnitDeletePresetPosition:
                    {
                        if (!IsPresetSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::ExecutePtzCommand: Cannot execute ClearPreset since it is not supported.");
                            yield break;
                        }

                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        yield return new SafeIterativeTask(() => DoPreset(responseMsg, sendCommandParams, SunapiMsgCgi.PtzConfig, SunapiMsgAction.Remove));
                    }
                    break;
                // Aux commands have no IsAuxSupported check here. DoAuxCommand's range check
                // against MaxNbAux does the filtering instead.
                case CommandType.SetAux:
                    yield return new SafeIterativeTask(() => DoAuxCommand(responseMsg, sendCommandParams, true));
                    break;
                case CommandType.ClearAux:
                    yield return new SafeIterativeTask(() => DoAuxCommand(responseMsg, sendCommandParams, false));
                    break;
                case CommandType.SpecificCommand:
                    {
                        ParamValuePair specificCommandParam;
                        // Without specific command support or a SpecificCommandValue parameter,
                        // the case ends with nothing sent and responseMsg still OK.
                        if (!IsSpecificCommandsSupported || !sendCommandParams.Params.TryGetValue(ParameterType.SpecificCommandValue, out specificCommandParam))
                        {
                            break;
                        }

                        PTZSpecificCommandCode specificCommand;
                        if (Enum.TryParse(specificCommandParam.Value, true, out specificCommand))
                        {
                            switch (specificCommand)
                            {
                                case PTZSpecificCommandCode.AutoFocusOn:
                                case PTZSpecificCommandCode.AutoFocusOff:
                                    {
                                        if (!IsAutoFocusSupported)
                                        {
                                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, String.Format(SpecificCommandDebugMsgFormat, specificCommand));
                                            yield break;
                                        }
                                        yield return new SafeIterativeTask(() => DoAutoFocus(responseMsg, sendCommandParams));
                                    }
                                    break;
                                case PTZSpecificCommandCode.OneShotAutoFocus:
                                    {
                                        if (!IsOneShotAutoFocusSupported)
                                        {
                                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, String.Format(SpecificCommandDebugMsgFormat, specificCommand));
                                            yield break;
                                        }
                                        yield return new SafeIterativeTask(() => DoAutoFocus(responseMsg, sendCommandParams));
                                    }
                                    break;
                                // Iris and autorun codes are passed on without a support check
                                // here, leaving it to the helpers. Codes not listed in this switch
                                // are ignored.
                                case PTZSpecificCommandCode.AutoIrisOff:
                                case PTZSpecificCommandCode.AutoIrisOn:
                                    yield return new SafeIterativeTask(() => m_iris.SetIrisMode(responseMsg, specificCommand));
                                    break;
                                case PTZSpecificCommandCode.StartAutoRun:
                                    yield return new SafeIterativeTask(() => m_autorun.DoStartAutoRun(responseMsg));
                                    break;
                                case PTZSpecificCommandCode.StopAutoRun:
                                    yield return new SafeIterativeTask(() => m_autorun.DoStopAutoRun(responseMsg));
                                    break;
                            }
                        }
                    }
                    break;
                case CommandType.StartFocus:
                    {
                        if (!IsFocusSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, String.Format(PtzCommandDebugMsgFormat , sendCommandParams.CommandType));
                            yield break;
                        }
                        yield return new SafeIterativeTask(() => DoFocusMove(responseMsg, sendCommandParams));
                    }
                    break;
                case CommandType.StopFocus:
                    {
                        if (!IsFocusSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, String.Format(PtzCommandDebugMsgFormat, sendCommandParams.CommandType));
                            yield break;
                        }
                        yield return new SafeIterativeTask(() => DoFocusStop(responseMsg));
                    }
                    break;
                case CommandType.StartIris:
                    {
                        if (!m_iris.IsIrisSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, String.Format(PtzCommandDebugMsgFormat, sendCommandParams.CommandType));
                            yield break;
                        }
                        // The iris start and stop calls run directly rather than being yielded as
                        // SafeIterativeTask.
                        m_iris.StartIris(responseMsg, sendCommandParams);
                    }
                    break;
                case CommandType.StopIris:
                    {
                        if (!m_iris.IsIrisSupported)
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, String.Format(PtzCommandDebugMsgFormat, sendCommandParams.CommandType));
                            yield break;
                        }
                        m_iris.StopIris();
                    }
                    break;
                // ClearPattern always sets NotImplemented. The shared check at the end of the
                // method then logs it and resets the status to OK.
                case CommandType.ClearPattern:
                    {
                        responseMsg.SetErrorInfo(StatusCode.NotImplemented, "ClearPattern is not supported for this unit.");
                    }
                    break;
                case CommandType.OnUnitStartPTZPattern:
                    {
                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        yield return new SafeIterativeTask(() => DoStartPattern(responseMsg, sendCommandParams));
                    }
                    break;
                case CommandType.OnUnitStopPTZPattern:
                    yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                    break;
                case CommandType.MemorizePattern:
                    {
                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        yield return new SafeIterativeTask(() => DoMemorizePattern(responseMsg, sendCommandParams));
                    }
                    break;
                // The home command is sent without checking IsHomePositionSupported.
                case CommandType.GoToHomePosition:
                    yield return new SafeIterativeTask(() => DoGoToHomePositionCommand(responseMsg));
                    break;
                case CommandType.OnUnitStartPTZPatrol:
                    {
                        if (IsTraceMemorizing == true)
                        {
                            // stop pattern memorization.
                            yield return new SafeIterativeTask(() => DoStopMemorizePattern(responseMsg));
                        }
                        yield return new SafeIterativeTask(() => DoStartPresetTourCommand(responseMsg, sendCommandParams));
                    }
                    break;
                // The stop runs without a memorization check. DoStopPresetTourCommand picks the
                // group to stop from CurrentGroup.
                case CommandType.OnUnitStopPTZPatrol:
                    {
                        yield return new SafeIterativeTask(() => DoStopPresetTourCommand(responseMsg));
                    }
                    break;
            }
            // Any error left by a command is logged with its CommandType, and responseMsg is reset
            // to OK for the caller.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, String.Format("DoSendCommand_Ptz: Failed to send the command of type: {0}.", sendCommandParams.CommandType));
                responseMsg.ResetToOkStatus();
            }
        }

        /// <summary>
        /// Sends a ptzcontrol query/view request for the supported axes and copies the returned raw
        /// values into coordinatesXml, without any normalization. An error code in the reply, or a
        /// missing or unparsable value, sets InvalidResponseFromUnit and leaves coordinatesXml
        /// unchanged.
        /// </summary>
        protected IEnumerator<ITask> DoGetPosition(ResponseMsg responseMsg, PtzNormalizedCoordinates coordinatesXml)
        {
            var internalResponseMsg = new SunapiHttpResponseMsg();
            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber)
            };

            // Builds the Query value from the supported axes. Pan/tilt plus zoom gives
            // "Pan,Tilt,Zoom", and zoom only gives "Zoom".
            var paramlist = new List<string>();
            if (IsPanTiltSupported)
            {
                paramlist.Add("Pan");
                paramlist.Add("Tilt");
            }

            if (IsZoomSupported)
            {
                paramlist.Add("Zoom");
            }
            
            paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Query, String.Join(",", paramlist.ToArray())));

            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Query, SunapiMsgAction.View, paramList);
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoGetPosition: Error in response.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoGetPosition: Error in response.");
                yield break;
            }
            double pan;
            double tilt;
            double zoom;
            if (!GetPanTiltZoom(internalResponseMsg, out pan, out tilt, out zoom))
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoGetPosition: Error in response.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoGetPosition: Error in response.");
                yield break;
            }
            // The same unit values fill both the legacy fields and the unknown-space and zoom
            // factor fields. Axes that are not supported stay 0.
            coordinatesXml.LegacyPanValue = pan;
            coordinatesXml.LegacyTiltValue = tilt;
            coordinatesXml.LegacyZoomValue = zoom;
            coordinatesXml.ContextDataValue = -1;
            coordinatesXml.UnknownSpacePanValue = pan;
            coordinatesXml.UnknownSpaceTiltValue = tilt;
            coordinatesXml.ZoomFactorValue = zoom;
        }
        /// <summary>
        /// Reads pan, tilt and zoom from the command and fits each into the absolute range parsed
        /// in UpdateAbsolutePtzSupport. It then sends one absolute control request containing only
        /// the supported axes. If the three values cannot be read, nothing is sent and
        /// InvalidResponseFromUnit is set.
        /// </summary>
        protected IEnumerator<ITask> DoAbsoluteMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            double pan;
            double tilt;
            double zoom;
            if(SunapiHelpers.GetPanTiltZoom(sendCommandParams.Params, out pan, out tilt, out zoom))
            {
                var paramList = new SunapiValuePairList
                {
                    SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber)
                };

                // Values are narrowed to float for the range helper. An axis group that is not
                // supported is left out of the request entirely, rather than sent unadapted.
                if (IsAbsolutePanTiltSupported)
                {
                    pan = SunapiHelpers.AdaptSphericalValueToRange((float)pan, PanMin, PanMax);
                    tilt = SunapiHelpers.AdaptSphericalValueToRange((float)tilt, TiltMin, TiltMax);

                    paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Pan, pan));
                    paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Tilt, tilt));
                }
                if (IsAbsoluteZoomSupported)
                {
                    zoom = SunapiHelpers.AdaptSphericalValueToRange((float)zoom, ZoomMin, ZoomMax);
                    paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Zoom, zoom));
                }

                var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Absolute, SunapiMsgAction.Control, paramList);
                SunapiHttpResponseMsg internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
            else
            {
                 DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoAbsoluteMove: Couldn't retrieve pan tilt zoom.");
                 responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoAbsoluteMove: Couldn't retrieve pan tilt zoom.");
            }
        }
        /// <summary>
        /// Same flow as DoAbsoluteMove, but it uses the relative submenu and the Relative* ranges
        /// parsed in UpdateRelativePtzSupport.
        /// </summary>
        protected IEnumerator<ITask> DoRelativeMove(ResponseMsg responseMsg, Command sendCommandParams)
        {

            double pan;
            double tilt;
            double zoom;
            if(SunapiHelpers.GetPanTiltZoom(sendCommandParams.Params, out pan, out tilt, out zoom))
            {
                var paramList = new SunapiValuePairList
                {
                    SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber)
                };

                if (IsRelativePanTiltSupported)
                {
                    pan = SunapiHelpers.AdaptSphericalValueToRange((float)pan, RelativePanMin, RelativePanMax);
                    tilt = SunapiHelpers.AdaptSphericalValueToRange((float)tilt, RelativeTiltMin, RelativeTiltMax);

                    paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Pan, pan));
                    paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Tilt, tilt));
                }
                if (IsRelativeZoomSupported)
                {
                    zoom = SunapiHelpers.AdaptSphericalValueToRange((float)zoom, RelativeZoomMin, RelativeZoomMax);
                    paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Zoom, zoom));
                }
                var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Relative, SunapiMsgAction.Control, paramList);
                var internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
            else
            {
                 DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoRelativeMove: Couldn't retrieve pan tilt zoom.");
                 responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoRelativeMove: Couldn't retrieve pan tilt zoom.");
            }
        }

        /// <summary>
        /// Reads both speeds from the command, converts and clamps them into the unit's pan and
        /// tilt speed limits, stores them, and sends the combined continuous request. If either
        /// speed is missing, nothing is sent and an error is set.
        /// </summary>
        protected IEnumerator<ITask> DoPanTiltMove(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var panSpeed = 0;
            var tiltSpeed = 0;

            if (SunapiHelpers.GetPanSpeed(sendCommandParams.Params, out panSpeed) && 
                SunapiHelpers.GetTiltSpeed(sendCommandParams.Params, out tiltSpeed))
            {
                // Without normalized speed, the caller's -100..100 scale is converted to the
                // unit's own limits. With normalized speed the value is kept, because the limits
                // were pinned to -100..100 in GetPtzCaps.
                if (!m_useNormalizedSpeed)
                {
                    panSpeed = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100, 100, PanSpeedMin, PanSpeedMax, panSpeed);
                    tiltSpeed = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100, 100, TiltSpeedMin, TiltSpeedMax, tiltSpeed);
                }

                // Clamps after conversion. With limits -6..6, a speed of 9 becomes
                // Math.Max(Math.Min(9, 6), -6) = 6. If the limits were never read and are both 0,
                // every speed clamps to 0.
                if (panSpeed > PanSpeedMax || panSpeed < PanSpeedMin)
                {
                    DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoPanTiltMove: Pan speed is invalid, sending min or max.");
                    panSpeed = Math.Max(Math.Min(panSpeed, PanSpeedMax), PanSpeedMin);
                }
                if (tiltSpeed > TiltSpeedMax || tiltSpeed < TiltSpeedMin)
                {
                    DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoPanTiltMove: Tilt speed is invalid, sending min or max.");
                    tiltSpeed = Math.Max(Math.Min(tiltSpeed, TiltSpeedMax), TiltSpeedMin);
                }
                // Stored rather than passed, because SendPanTiltZoomCommand also sends the current
                // zoom speed. A running zoom therefore continues through a pan/tilt start.
                m_panSpeed = panSpeed;
                m_tiltSpeed = tiltSpeed;
                yield return new SafeIterativeTask(() => SendPanTiltZoomCommand(responseMsg));
            }
            else
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoPanTiltMove: Couldn't retrieve pan tilt speed.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoPanTiltMove: Couldn't retrieve pan tilt speed.");
            }
        }
        /// <summary>
        /// Sends one continuous control request carrying the channel, the speed mode flag and the
        /// three stored speeds. Every start and stop of pan/tilt or zoom goes through here.
        /// </summary>
        private IEnumerator<ITask> SendPanTiltZoomCommand(ResponseMsg responseMsg)
        {

            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.NormalizedSpeed, m_useNormalizedSpeed ? "True" : "False"),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Pan, m_panSpeed),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Tilt, m_tiltSpeed),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Zoom, m_zoomSpeed)
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Continuous, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Zeroes only pan and tilt, so the resend stops those axes while keeping any stored zoom
        /// speed.
        /// </summary>
        protected IEnumerator<ITask> DoPanTiltStop(ResponseMsg responseMsg)
        {
            m_panSpeed = 0;
            m_tiltSpeed = 0;
            yield return new SafeIterativeTask(() => SendPanTiltZoomCommand(responseMsg));
        }

        /// <summary>
        /// Reads the zoom direction and speed from the command. A "wide" direction makes the speed
        /// negative, for example speed 40 wide becomes -40. The speed is then converted, clamped
        /// into the zoom speed limits, and sent together with the stored pan and tilt speeds.
        /// </summary>
        protected IEnumerator<ITask> DoZoomMove(ResponseMsg responseMsg, Command sendCommandParams)
        {

            int speed = 0;
            ParamValuePair directionParam;
            ParamValuePair speedParam;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_ZoomDirection, out directionParam) ||
                !sendCommandParams.Params.TryGetValue(ParameterType.SerialPort_Speed, out speedParam) ||
                !speedParam.TryGetIntValue(ref speed))
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoZoomMove: Couldn't retrieve zoom direction and speed.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoZoomMove: Couldn't retrieve zoom direction and speed.");
                yield break;
            }
            // Only the exact lowercase string "wide" reverses the direction. Any other value zooms
            // with a positive speed.
            if (directionParam.Value == "wide")
            {
                speed = -speed;
            }

            if (!m_useNormalizedSpeed)
            {
                speed = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100, 100, ZoomSpeedMin, ZoomSpeedMax, speed);
            }
            // Same clamp as for pan and tilt. With zoom limits -2..2, a converted speed of -5 is
            // sent as -2.
            if (speed > ZoomSpeedMax || speed < ZoomSpeedMin)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoPanTiltMove: Tilt speed is invalid.");
                speed = Math.Max(Math.Min(speed, ZoomSpeedMax), ZoomSpeedMin);
            }

            m_zoomSpeed = speed;

            yield return new SafeIterativeTask(() => SendPanTiltZoomCommand(responseMsg));
        }

        protected IEnumerator<ITask> DoZoomStop(ResponseMsg responseMsg)
        {
            m_zoomSpeed = 0;
            yield return new SafeIterativeTask(() => SendPanTiltZoomCommand(responseMsg));
        }

        /// <summary>
        /// Validates the preset number from SpecificCommandValue and sends it with the given CGI
        /// and action. The Preset submenu is always used, which lets one method serve goto, set and
        /// delete.
        /// </summary>
        protected IEnumerator<ITask> DoPreset(ResponseMsg responseMsg, Command sendCommandParams, SunapiMsgCgi cgi, SunapiMsgAction action)
        {

            int preset = 0;
            ParamValuePair presetParam;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.SpecificCommandValue, out presetParam) ||
                !presetParam.TryGetIntValue(ref preset))
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoPreset: Couldn't retrieve preset number.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoPreset: Couldn't retrieve preset number.");
                yield break;
            }

            // The valid range is PresetBase to PresetBase + MaxNbPresets - 1. With base 1 and max
            // 255, preset 255 passes and preset 256 is refused without any request.
            if (preset < PresetBase || preset >= PresetBase + MaxNbPresets)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoPreset: Preset number invalid.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoPreset: Preset number invalid.");
                yield break;
            }

            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Preset, preset)
            };

            // Adding or updating a preset also sends a generated name, so preset 5 is stored as
            // "Preset5".
            if (action == SunapiMsgAction.Add || action == SunapiMsgAction.Update)
            {
                paramList.Add(SunapiValuePairBuilder.Build(SunapiMsgParam.Name, String.Format("Preset{0}", preset)));
            }
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, cgi, SunapiMsgSubmenu.Preset, action, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Validates the aux number against AuxBase and MaxNbAux, then sends an io/aux control
        /// request that sets that output to On or Off.
        /// </summary>
        protected IEnumerator<ITask> DoAuxCommand(ResponseMsg responseMsg, Command sendCommandParams, bool state)
        {

            int aux = -1;
            
            ParamValuePair param = sendCommandParams.Params.GetPairOfType(ParameterType.SpecificCommandValue);
            if (param == null || param.TryGetIntValue(ref aux) == false)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoAuxCommand: Couldn't extract aux number.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoAuxCommand: Couldn't extract aux number.");
                yield break;
            }

            // With MaxNbAux 4, numbers 1..4 pass. Aux 0 and aux 5 are refused, and so is every
            // number when MaxNbAux is 0.
            if (aux < AuxBase || aux >= AuxBase + MaxNbAux)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoAuxCommand: Aux number invalid.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoAuxCommand: Aux number invalid.");
                yield break;
            }

            // The aux index is passed as the third argument of the builder rather than as a
            // separate parameter. No channel parameter is sent for aux.
            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.AuxState, state ? "On" : "Off", aux)
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Io, SunapiMsgSubmenu.Aux, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }
        
        /// <summary>
        /// Here the value is matched to a PTZSpecificCommandCode by name or number, ignoring case.
        /// A value matching none of the three codes sends Manual.
        /// </summary>
        protected IEnumerator<ITask> DoAutoFocus(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair param;
            if (sendCommandParams.Params.TryGetValue(ParameterType.SpecificCommandValue, out param))
            {
                PTZSpecificCommandCode mode;
                if (Enum.TryParse(param.Value, true, out mode))
                {
                    var internalResponseMsg = new SunapiHttpResponseMsg();

                    var focusMode = FocusMode.Manual;
                    switch ((PTZSpecificCommandCode) mode)
                    {
                        case PTZSpecificCommandCode.AutoFocusOn:
                            focusMode = FocusMode.Auto;
                            break;
                        case PTZSpecificCommandCode.AutoFocusOff:
                            focusMode = FocusMode.Manual;
                            break;
                        case PTZSpecificCommandCode.OneShotAutoFocus:
                            focusMode = FocusMode.OneShotAutoFocus;
                            break;
                    }

                    var paramList = new SunapiValuePairList
                    {
                        SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                        SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, focusMode.ToString())
                    };
                    var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Image, SunapiMsgSubmenu.Focus, SunapiMsgAction.Set, paramList);
                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
                    yield break;
                }
            }
            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoAutoFocus: Couldn't extract focus mode.");
            responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoAutoFocus: Couldn't extract focus mode.");
            yield break;
        }

        /// <summary>
        /// Maps the caller's focus direction to a PtzFocus value and sends it as a continuous
        /// ptzcontrol request. Only a missing direction parameter is treated as an error.
        /// </summary>
        protected IEnumerator<ITask> DoFocusMove(ResponseMsg responseMsg, Command sendCommandParams)
        {

            ParamValuePair param;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.PTZMotor_FocusDirection, out param))
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoFocusMove: Couldn't extract focus direction.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoFocusMove: Couldn't extract focus direction.");
                yield break;
            }

            // Starts at Stop, so a direction other than the exact lowercase "near" or "far" sends
            // Focus=Stop instead of failing.
            var focusDir = PtzFocus.Stop;
            switch (param.Value)
            {
                case "near":
                    focusDir = PtzFocus.Near;
                    break;
                case "far":
                    focusDir = PtzFocus.Far;
                    break;
            }
            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Focus, focusDir.ToString())
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Continuous, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }
        /// <summary>
        /// Sends Focus=Stop on the continuous control, independent of the stored pan, tilt and zoom
        /// speeds.
        /// </summary>
        protected IEnumerator<ITask> DoFocusStop(ResponseMsg responseMsg)
        {

            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Focus, PtzFocus.Stop.ToString())
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Continuous, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Validates the pattern number and starts recording it through ptzconfig/trace memorize
        /// with Mode=Start. It then records which trace is being memorized, so that later commands
        /// can stop it.
        /// </summary>
        protected IEnumerator<ITask> DoMemorizePattern(ResponseMsg responseMsg, Command sendCommandParams)
        {
            int pattern = 0;

            ParamValuePair param = sendCommandParams.Params.GetPairOfType(ParameterType.SpecificCommandValue);
            if (param == null || param.TryGetIntValue(ref pattern) == false)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoMemorizePattern: Cannot execute StartPattern since it is not supported.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoMemorizePattern: Cannot execute StartPattern since it is not supported.");
                yield break;
            }

            // The same PatternBase/MaxNbPattern window used for starting patterns applies here.
            // With base 1 and max 4, numbers 1..4 are accepted.
            if (pattern < PatternBase || pattern >= PatternBase + MaxNbPattern)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoMemorizePattern: pattern number invalid.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoMemorizePattern: pattern number invalid.");
                yield break;
            }
            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Trace, pattern),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, PtzPatternMode.Start.ToString())
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzConfig, SunapiMsgSubmenu.Trace, SunapiMsgAction.Memorize, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            // CurrentTrace and IsTraceMemorizing are set once the request finishes, without
            // looking at responseMsg.
            CurrentTrace = pattern;
            IsTraceMemorizing = true;
        }

        /// <summary>
        /// Stops memorizing the trace in CurrentTrace with Mode=Stop, then clears the state back to
        /// -1 and false. Called when no memorization is active, it sets an error and sends nothing.
        /// </summary>
        protected IEnumerator<ITask> DoStopMemorizePattern(ResponseMsg responseMsg)
        {

            if (IsTraceMemorizing == false)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoStopMemorizePattern: No pattern memorizing.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoStopMemorizePattern: No pattern memorizing.");
                yield break;
            }

            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Trace, CurrentTrace),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, PtzPatternMode.Stop.ToString())
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzConfig, SunapiMsgSubmenu.Trace, SunapiMsgAction.Memorize, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            CurrentTrace = -1;
            IsTraceMemorizing = false;
        }

        /// <summary>
        /// Validates the pattern number and plays it back through ptzcontrol/trace control with
        /// Mode=Start. It then sets CurrentTrace and IsPatternRunning after the request finishes.
        /// </summary>
        protected IEnumerator<ITask> DoStartPattern(ResponseMsg responseMsg, Command sendCommandParams)
        {

            int pattern = 0;

            ParamValuePair param = sendCommandParams.Params.GetPairOfType(ParameterType.SpecificCommandValue);
            if (param == null || param.TryGetIntValue(ref pattern) == false)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoStartPattern: Couldn't retrieve pattern number.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoStartPattern: Couldn't retrieve pattern number.");
                yield break;
            }

            if (pattern < PatternBase || pattern >= PatternBase + MaxNbPattern)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoStartPattern: pattern number invalid.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoStartPattern: pattern number invalid.");
                yield break;
            }

            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Trace, pattern),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, PtzPatternMode.Start.ToString())
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Trace, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();

            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            CurrentTrace = pattern;
            IsPatternRunning = true;
        }

        /// <summary>
        /// Sends Mode=Stop for the trace in CurrentTrace through ptzcontrol/trace control, then
        /// resets CurrentTrace to -1 and IsPatternRunning to false.
        /// </summary>
        protected IEnumerator<ITask> DoStopPattern(ResponseMsg responseMsg)
        {

            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Trace, CurrentTrace),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, PtzPatternMode.Stop.ToString())
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Trace, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            CurrentTrace = -1;
            IsPatternRunning = false;
        }

        /// <summary>
        /// Sends a parameterless ptzcontrol/home control request for this channel.
        /// </summary>
        protected IEnumerator<ITask> DoGoToHomePositionCommand(ResponseMsg responseMsg)
        {
            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber)
            };
            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Home, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }

        /// <summary>
        /// Validates the group number and starts that preset tour. It then stores the number in
        /// CurrentGroup so that a later stop can target it.
        /// </summary>
        protected IEnumerator<ITask> DoStartPresetTourCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            int group = 0;

            ParamValuePair param = sendCommandParams.Params.GetPairOfType(ParameterType.SpecificCommandValue);
            if (param == null || param.TryGetIntValue(ref group) == false)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoStartPresetTour: Couldn't retrieve preset tour number.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoStartPresetTour: Couldn't retrieve preset tour number.");
                yield break;
            }

            // The range is inclusive at both ends, unlike presets and patterns. With PresetTourMin
            // 1 and PresetTourMax 6, group 6 is accepted and group 7 is refused.
            if (group < PresetTourMin || group > PresetTourMax)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoStartPresetTour: preset tour number invalid.");
                responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit, "SunapiPtz::DoStartPresetTour: preset tour number invalid.");
                yield break;
            }

            var paramList = new SunapiValuePairList
            {
                SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Group, group),
                SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, PtzPatternMode.Start.ToString())
            };

            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Group, SunapiMsgAction.Control, paramList);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            CurrentGroup = group;
            IsPresetTourRunning = true;
        }

        /// <summary>
        /// Stops the tour recorded in CurrentGroup. When no tour is recorded (-1), it sends a stop
        /// for every group in the parsed range instead. Either way, it clears the tour state
        /// afterwards.
        /// </summary>
        protected IEnumerator<ITask> DoStopPresetTourCommand(ResponseMsg responseMsg)
        {
            if (CurrentGroup != -1)
            {
                var paramList = new SunapiValuePairList
                {
                    SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                    SunapiValuePairBuilder.Build(SunapiMsgParam.Group, CurrentGroup),
                    SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, PtzPatternMode.Stop.ToString())
                };
                var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Group,
                                                            SunapiMsgAction.Control, paramList);
                var internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
            }
            else
            {
                // With range 1..6 this sends six stop requests in sequence. If the range was never
                // parsed and max is below min, nothing is sent.
                for (var i = PresetTourMin; i <= PresetTourMax; i++)
                {
                    var paramList = new SunapiValuePairList
                    {
                        SunapiValuePairBuilder.Build(SunapiMsgParam.Channel, ChannelNumber),
                        SunapiValuePairBuilder.Build(SunapiMsgParam.Group, i),
                        SunapiValuePairBuilder.Build(SunapiMsgParam.Mode, PtzPatternMode.Stop.ToString())
                    };
                    var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.PtzControl, SunapiMsgSubmenu.Group,
                                                            SunapiMsgAction.Control, paramList);
                    var internalResponseMsg = new SunapiHttpResponseMsg();
                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));
                }
            }
            // Reset after the requests without checking their outcome, so the state reads "no
            // tour" even if a stop failed.
            CurrentGroup = -1;
            IsPresetTourRunning = false;
        }
        #endregion

        /// <summary>
        /// Parses the Pan, Tilt and Zoom values of a query reply for the supported axes only,
        /// leaving the others at 0. It returns false when a needed value is missing or unparsable.
        /// </summary>
        private bool GetPanTiltZoom(SunapiHttpResponseMsg internalResponseMsg, out double pan, out double tilt, out double zoom)
        {
            pan = 0;
            tilt = 0;
            zoom = 0;

            // NumberStyles.Any with the invariant culture accepts forms like "-12.5" or "1e2" and
            // always uses a dot as the decimal separator, whatever the host locale.
            var supportFlags = NumberStyles.Any;
            var culture = CultureInfo.InvariantCulture;
            var success = true;

            if (IsPanTiltSupported)
            {
                string tiltString = internalResponseMsg.Params.GetValue(SunapiMsgParam.Tilt);
                string panString = internalResponseMsg.Params.GetValue(SunapiMsgParam.Pan);
                if (tiltString != null && panString != null)
                {
                    if (!double.TryParse(panString, supportFlags, culture, out pan) ||
                        !double.TryParse(tiltString, supportFlags, culture, out tilt))
                    {
                        DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoGetPosition: Couldn't parse PTZ position.");
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }
            if (IsZoomSupported)
            {
                var zoomString = internalResponseMsg.Params.GetValue(SunapiMsgParam.Zoom);
                if (zoomString != null)
                {
                    if (!double.TryParse(zoomString, supportFlags, culture, out zoom))
                    {
                        DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::DoGetPosition: Couldn't parse PTZ position.");
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Reads the integer min and max of the Pan, Tilt and Zoom continuous control parameters as
        /// the unit's native speed limits. Without the continuous control element the previous
        /// limits are kept.
        /// </summary>
        protected void UpdatePtzSpeedLimits(SunapiXmlExplorer ptzControlXmlExplorer)
        {
            if (ptzControlXmlExplorer == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPtz::UpdatePtzSpeedLimits: ptzControlXmlExplorer is null.");
                return;
            }

            var continuousControlXmlExplorer = ptzControlXmlExplorer.GetElement("./submenu[@name='continuous']/action[@name='control']");
            if (continuousControlXmlExplorer != null)
            {
                int max;
                continuousControlXmlExplorer.GetAttribute("./parameter[@name='Pan']/dataType/int", "max", out max);
                int min;
                continuousControlXmlExplorer.GetAttribute("./parameter[@name='Pan']/dataType/int", "min", out min);
                int tiltMax;
                continuousControlXmlExplorer.GetAttribute("./parameter[@name='Tilt']/dataType/int", "max", out tiltMax);
                int tiltMin;
                continuousControlXmlExplorer.GetAttribute("./parameter[@name='Tilt']/dataType/int", "min", out tiltMin);
                int zoomMax;
                continuousControlXmlExplorer.GetAttribute("./parameter[@name='Zoom']/dataType/int", "max", out zoomMax);
                int zoomMin;
                continuousControlXmlExplorer.GetAttribute("./parameter[@name='Zoom']/dataType/int", "min", out zoomMin);
                // All six limits are assigned even when a GetAttribute call fails. These bounds
                // are used both as the conversion target and as the clamp in DoPanTiltMove and
                // DoZoomMove.
                PanSpeedMax = max;
                PanSpeedMin = min;
                TiltSpeedMax = tiltMax;
                TiltSpeedMin = tiltMin;
                ZoomSpeedMin = zoomMin;
                ZoomSpeedMax = zoomMax;
            }
        }
        #endregion
    }
}
