/*
 * Wraps two SDK motion-detection structures, the CFG_MOTION_INFO form and the DH_MOTION_DETECT_CFG
 * form, behind one interface. Callers can enable detection and set sensitivity, zone masks and
 * thresholds per zone without knowing which format the device uses. The new form checks its
 * abDetectRegion and abWindow flags to decide whether to write per-region data, per-window data or
 * the single global fields. The old form has one zone and no thresholds. The edited structure is
 * exposed again through MotionDetectionConfig so it can be read back.
 */
using DahuaUnitDriver.DahuaSdk;

// ReSharper disable once CheckNamespace
namespace DahuaUnitDriver.DahuaSdk
{
    public class DahuaMotionDetectionConfigNew : IDahuaMotionDetectionConfig
    {
        private readonly int m_channel;
        private DahuaNetSdk.CFG_MOTION_INFO m_motionDetectionConfig;

        public int Channel => m_channel;

        public DahuaNetSdk.CFG_MOTION_INFO MotionDetectionConfig => m_motionDetectionConfig;

        public DahuaMotionDetectionConfigNew(int channel, DahuaNetSdk.CFG_MOTION_INFO motionDetectionConfig)
        {
            m_channel = channel;
            m_motionDetectionConfig = motionDetectionConfig;
        }

        /// <summary>
        /// Write-only: turns on or off both the detection itself and the event handler's message
        /// flag together.
        /// </summary>
        public bool Enable
        {
            set
            {
                m_motionDetectionConfig.bEnable = value;
                m_motionDetectionConfig.stuEventHandler.bMessageEnable = value;
            }
        }

        /// <summary>
        /// Reports nRegionCount only when per-region data is present, otherwise 1; a region count
        /// of 0 is passed through unchanged.
        /// </summary>
        public int NbMotionZones
        {
            get
            {
                var nbMotionZones = 1;
                if (m_motionDetectionConfig.abDetectRegion)
                {
                    nbMotionZones = m_motionDetectionConfig.nRegionCount;
                }
                return nbMotionZones;
            }
        }

        public bool ThresholdSupported => m_motionDetectionConfig.abDetectRegion || m_motionDetectionConfig.abWindow;

        /// <summary>
        /// In window or region mode the string must be an integer, because int.Parse throws
        /// otherwise; without windows it goes through the helper to the global level. zoneNumber
        /// must be a valid index into the window and region arrays in use.
        /// </summary>
        public void SetSensibility(string sensibility, int zoneNumber)
        {
            if (m_motionDetectionConfig.abWindow)
            {
                m_motionDetectionConfig.stuWindows[zoneNumber].nSensitive = int.Parse(sensibility);
            }
            else
            {
                m_motionDetectionConfig.nSenseLevel = DahuaHelpers.ConvertMotionSensibility(sensibility);
            }
            if (m_motionDetectionConfig.abDetectRegion)
            {
                m_motionDetectionConfig.stuRegion[zoneNumber].nSenseLevel = int.Parse(sensibility);
            }
        }

        /// <summary>
        /// The grid size and mask buffer default to the top-level ones and are replaced by the
        /// zone's own when regions are present. The byte array is a reference, so the helper fills
        /// the mask inside the configuration itself.
        /// </summary>
        public void SetMotionZone(string zone, int zoneNumber)
        {
            int row = m_motionDetectionConfig.nMotionRow;
            int col = m_motionDetectionConfig.nMotionCol;
            byte[] buffer = m_motionDetectionConfig.byRegion;
            if (m_motionDetectionConfig.abDetectRegion)
            {
                row = m_motionDetectionConfig.stuRegion[zoneNumber].nMotionRow;
                col = m_motionDetectionConfig.stuRegion[zoneNumber].nMotionCol;
                buffer = m_motionDetectionConfig.stuRegion[zoneNumber].byRegion;
            }
            DahuaHelpers.ConvertMotionStringToArray(zone, buffer, row, col);
            // With windows, the same zone string also yields the window rectangle, written through
            // ref directly into the zone's entry.
            if (m_motionDetectionConfig.abWindow)
            {
                DahuaHelpers.ConvertMotionZonePositionToWindow(zone,
                    ref m_motionDetectionConfig.stuWindows[zoneNumber].stuWindow.nLeft,
                    ref m_motionDetectionConfig.stuWindows[zoneNumber].stuWindow.nTop,
                    ref m_motionDetectionConfig.stuWindows[zoneNumber].stuWindow.nRight,
                    ref m_motionDetectionConfig.stuWindows[zoneNumber].stuWindow.nBottom);
            }
        }

        /// <summary>
        /// Writes to whichever of regions and windows are present; with neither, the call changes
        /// nothing.
        /// </summary>
        public void SetThreshold(int threshold, int zoneNumber)
        {
            if (m_motionDetectionConfig.abDetectRegion)
            {
                m_motionDetectionConfig.stuRegion[zoneNumber].nThreshold = threshold;
            }
            if (m_motionDetectionConfig.abWindow)
            {
                m_motionDetectionConfig.stuWindows[zoneNumber].nThreshold = threshold;
            }
        }
    }

    public class DahuaMotionDetectionConfigOld : IDahuaMotionDetectionConfig
    {
        private readonly int m_channel;
        private DahuaNetSdk.DH_MOTION_DETECT_CFG m_motionDetectionConfig;

        public int Channel => m_channel;

        public DahuaNetSdk.DH_MOTION_DETECT_CFG MotionDetectionConfig => m_motionDetectionConfig;

        public DahuaMotionDetectionConfigOld(int channel, DahuaNetSdk.DH_MOTION_DETECT_CFG motionDetectionConfig)
        {
            m_channel = channel;
            m_motionDetectionConfig = motionDetectionConfig;
        }

        public bool Enable
        {
            set
            {
                // The old structure stores the enable flag as a byte, 1 or 0.
                m_motionDetectionConfig.byMotionEn = (byte)(value ? 1 : 0);
            }
        }

        public int NbMotionZones => 1;

        public bool ThresholdSupported => false;

        public void SetSensibility(string sensibility, int zoneNumber)
        {
            m_motionDetectionConfig.wSenseLevel = DahuaHelpers.ConvertMotionSensibility(sensibility);
        }

        /// <summary>
        /// The old format has one mask, so zoneNumber is ignored and every call overwrites the same
        /// byDetected grid.
        /// </summary>
        public void SetMotionZone(string zone, int zoneNumber)
        {
            DahuaHelpers.ConvertMotionStringToArray(
                zone,
                m_motionDetectionConfig.byDetected,
                m_motionDetectionConfig.wMotionRow,
                m_motionDetectionConfig.wMotionCol);
        }

        /// <summary>
        /// Intentionally empty, in line with ThresholdSupported returning false.
        /// </summary>
        public void SetThreshold(int threshold, int zoneNumber) { }
    }
}
