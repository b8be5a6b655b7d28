using System.Windows;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public partial class MotionZoneConfigurationCtl
    {
        /// <summary>
        /// Motion zone class used in the test mode
        /// </summary>
        internal class MotionZoneTestItem : DependencyObject
        {
            #region Dependancy Properties
            /// <summary>
            /// Number of blocks in the motion zone
            /// </summary>
            public static readonly DependencyProperty BlockCountProperty =
                DependencyProperty.Register("BlockCount", typeof(int), typeof(MotionZoneTestItem), new PropertyMetadata(0));

            /// <summary>
            /// Whether motion is active in the zone
            /// </summary>
            public static readonly DependencyProperty IsActiveProperty =
                DependencyProperty.Register("IsActive", typeof(bool), typeof(MotionZoneTestItem), new PropertyMetadata(false));

            /// <summary>
            /// Number of blocks with motion in the zone
            /// </summary>
            public static readonly DependencyProperty MotionBlockCountProperty =
                DependencyProperty.Register("MotionBlockCount", typeof(int), typeof(MotionZoneTestItem), new PropertyMetadata(0));

            /// <summary>
            /// Motion Off threshold parameter for group test mode
            /// </summary>
            public static readonly DependencyProperty MotionOffThresholdProperty =
                DependencyProperty.Register("MotionOffThreshold", typeof(decimal), typeof(MotionZoneTestItem), new PropertyMetadata(0m, MotionZoneConfigurationCtl.OnPropertyMotionOffThresholdChanged));
            /// <summary>
            /// Motion zone on threshold parameter for group test mode
            /// </summary>
            public static readonly DependencyProperty MotionOnThresholdProperty =
                DependencyProperty.Register("MotionOnThreshold", typeof(decimal), typeof(MotionZoneTestItem), new PropertyMetadata(0m, MotionZoneConfigurationCtl.OnPropertyMotionOnThresholdChanged));

            /// <summary>
            /// Motion zone name for group test mode
            /// </summary>
            public static readonly DependencyProperty MotionZoneNameProperty =
                DependencyProperty.Register("MotionZoneName", typeof(string), typeof(MotionZoneTestItem), new PropertyMetadata(string.Empty));

            #endregion

            #region Properties
            /// <summary>
            /// Block Count getter and setter
            /// </summary>
            public int BlockCount
            {
                // Number of set bits in the zone's map, counted when the item is built. The item
                // is a DependencyObject so the bound list updates while tests run.
                get
                {
                    return (int)GetValue(BlockCountProperty);
                }
                set
                {
                    SetValue(BlockCountProperty, value);
                }
            }

            /// <summary>
            /// Is Active getter and setter
            /// </summary>
            public bool IsActive
            {
                // Updated from each motion event. True when the zone is among the active zones
                // reported.
                get
                {
                    return (bool)GetValue(IsActiveProperty);
                }
                set
                {
                    SetValue(IsActiveProperty, value);
                }
            }

            /// <summary>
            /// Motion Block Count getter and setter
            /// </summary>
            public int MotionBlockCount
            {
                // Motion blocks reported for this zone by the last event that included it.
                get
                {
                    return (int)GetValue(MotionBlockCountProperty);
                }
                set
                {
                    SetValue(MotionBlockCountProperty, value);
                }
            }

            /// <summary>
            /// Motion Off Threshhold getter and setter
            /// </summary>
            public decimal MotionOffThreshold
            {
                // Stored in blocks, as converted when the item is built. The change callback
                // registered for this property acts only on MotionZoneConfigurationCtl, so here it
                // has no effect.
                get
                {
                    return (decimal)GetValue(MotionOffThresholdProperty);
                }
                set
                {
                    SetValue(MotionOffThresholdProperty, value);
                }
            }

            /// <summary>
            /// Motion On Threshold getter and setter
            /// </summary>
            public decimal MotionOnThreshold
            {
                // Stored in blocks, following the same rule as the off threshold.
                get
                {
                    return (decimal)GetValue(MotionOnThresholdProperty);
                }
                set
                {
                    SetValue(MotionOnThresholdProperty, value);
                }
            }

            /// <summary>
            /// Motion Zone Name getter and setter
            /// </summary>
            public string MotionZoneName
            {
                // Set once from the item's position when the list is rebuilt.
                get
                {
                    return (string)GetValue(MotionZoneNameProperty);
                }
                set
                {
                    SetValue(MotionZoneNameProperty, value);
                }
            }
            #endregion
        }
    }
}
