/*
 * Shows a recording made of several sequences as one slider, and lets the user seek across and
 * step between sequences. Update binds to the tile's current ISequentialPlaybackContent, builds a
 * TileRecording from its single attached data item, and gives each sequence 100 slider units.
 * Video-time changes from the content move the slider, except while a mouse-driven seek is in
 * progress. A press and release over the slider bracket the seek with BeginSeek and EndSeek, and
 * the release converts the slider value back into a sequence index and a time. Every slider change
 * rebuilds a tooltip showing the camera name and local time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.Synergis.Windows.Data.IncidentPlugins;
using Lantedor.Synergis.Windows.Data.Tiles.Contents;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    /// <summary>
    /// Interaction logic for SequentialPlaybackWidget.xaml
    /// </summary>
    public partial class SequentialPlaybackWidget : TileWidgetViewPlugin
    {
        #region Members

        public static readonly DependencyProperty SequentialPlaybackContentProperty = DependencyProperty.Register("SequentialPlaybackContent", typeof(ISequentialPlaybackContent), typeof(SequentialPlaybackWidget), new PropertyMetadata(null));
        /// <summary>
        /// Measured in hundredths of a sequence: the value divided by 100 gives the zero-based
        /// sequence index, and the remainder gives the percent through it.
        /// </summary>
        public static readonly DependencyProperty SliderPositionProperty = DependencyProperty.Register(nameof(SliderPosition), typeof(double), typeof(SequentialPlaybackWidget), new PropertyMetadata((double)0, OnSliderPositionPropertyChanged));
        public static readonly DependencyProperty SliderTooltipProperty = DependencyProperty.Register(nameof(SliderTooltip), typeof(string), typeof(SequentialPlaybackWidget), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Null until content with exactly one attached data item arrives; the slider, time and
        /// tooltip helpers do nothing while it is null.
        /// </summary>
        private TileRecording m_tileRecording;
        /// <summary>
        /// True between a press and a release over the slider; it stops OnVideoTimeChanged from
        /// pulling the slider away from the user's drag.
        /// </summary>
        private bool m_seeking;

        #endregion

        #region Properties

        public ISequentialPlaybackContent SequentialPlaybackContent
        {
            get { return (ISequentialPlaybackContent)GetValue(SequentialPlaybackContentProperty); }
            set { SetValue(SequentialPlaybackContentProperty, value); }
        }

        public double SliderPosition
        {
            get { return (double)GetValue(SliderPositionProperty); }
            set { SetValue(SliderPositionProperty, value); }
        }

        public string SliderTooltip
        {
            get { return (string)GetValue(SliderTooltipProperty); }
            set { SetValue(SliderTooltipProperty, value); }
        }

        #endregion

        #region Methods

        public SequentialPlaybackWidget()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (SequentialPlaybackContent != null)
                {
                    SequentialPlaybackContent.VideoTimeChanged -= OnVideoTimeChanged;
                    SequentialPlaybackContent = null;
                }
            }

            base.Dispose(disposing);
        }

        public override void Update(ITilePluginContext context)
        {
            base.Update(context);

            // A context whose current content is not ISequentialPlaybackContent is ignored, and
            // the previous binding is kept.
            var content = (context.ContentGroup != null) ? context.ContentGroup.Current as ISequentialPlaybackContent : null;
            if (content != null)
            {
                // The old content is unsubscribed first, so a replaced content no longer drives
                // this widget.
                if (SequentialPlaybackContent != null)
                    SequentialPlaybackContent.VideoTimeChanged -= OnVideoTimeChanged;

                SequentialPlaybackContent = content;
                SequentialPlaybackContent.VideoTimeChanged += OnVideoTimeChanged;

                // With zero or several attached items, m_tileRecording keeps whatever value it
                // already had.
                if ((SequentialPlaybackContent.AttachedData != null) && (SequentialPlaybackContent.AttachedData.Count == 1))
                {
                    m_tileRecording = new TileRecording(SequentialPlaybackContent.AttachedData[0].Data);
                }

                if (m_tileRecording != null)
                    m_sliderSequences.Maximum = m_tileRecording.Edit.Count * 100 - 1;

                UpdateSliderPosition();
                UpdateSliderTooltip();
            }
        }

        private static void OnSliderPositionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var widget = dependencyObject as SequentialPlaybackWidget;
            if (widget != null)
                widget.OnSliderPositionChanged();
        }

        private void OnButtonNextSequenceClick(object sender, RoutedEventArgs e)
        {
            SequentialPlaybackContent.NextSequence();
        }

        private void OnButtonPreviousSequenceClick(object sender, RoutedEventArgs e)
        {
            SequentialPlaybackContent.PreviousSequence();
        }

        private void OnSliderPositionChanged()
        {
            UpdateSliderTooltip();
        }

        /// <summary>
        /// Occurs when the left mouse button is pressed
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Press / hold left button while the mouse is over the slider to move it
            if (m_sliderSequences.IsMouseOver)
            {
                m_seeking = true;
                SequentialPlaybackContent.BeginSeek();
            }
        }

        /// <summary>
        /// Occurs when the left mouse button is released
        /// </summary>
        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release the left button while the mouse is over the slider release the slider
            if (m_sliderSequences.IsMouseOver)
            {
                // Sends the sequence index and time read from the slider, then allows video-time
                // updates again.
                SequentialPlaybackContent.EndSeek(GetSliderSequencePosition(), GetSliderTime());
                m_seeking = false;
            }
        }

        private void OnComboSequencesSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            // Skips a selection of -1 and one matching the sequence already playing, so a combo
            // that only mirrors the current sequence does not reload it.
            if (m_comboSequences.SelectedIndex >= 0 && m_comboSequences.SelectedIndex != SequentialPlaybackContent.CurrentSequence)
            {
                SequentialPlaybackContent.LoadSequence(m_comboSequences.SelectedIndex);
            }
        }

        private int GetSliderSequencePosition()
        {
            // Truncates: a position of 250 gives index 2, the third sequence.
            return (int)(SliderPosition / 100d);
        }

        /// <summary>
        /// Returns DateTime.MinValue when there is no recording or no sequence; UpdateSliderTooltip
        /// treats that value as no time.
        /// </summary>
        private DateTime GetSliderTime()
        {
            var sliderTime = DateTime.MinValue;
            if (m_tileRecording != null)
            {
                var sequenceIndex = GetSliderSequencePosition();
                // GetSequenceFromPosition is given a one-based position, so the zero-based index
                // is increased by 1.
                var currentSequence = m_tileRecording.Edit.GetSequenceFromPosition((int)(sequenceIndex + 1));
                if (currentSequence != null)
                {
                    // Position 250 in a sequence from 10:00 to 10:10 gives (250 - 200) / 100 = 0.5
                    // of ten minutes, so the result is 10:05.
                    var deltaTicks = (long)((SliderPosition - sequenceIndex * 100) / 100d * (currentSequence.EndTime - currentSequence.StartTime).Ticks);
                    sliderTime = currentSequence.StartTime + TimeSpan.FromTicks(deltaTicks);
                }
            }
            return sliderTime;
        }

        private void UpdateSliderPosition()
        {
            if (m_tileRecording == null)
                return;

            var currentSequence = m_tileRecording.Edit.GetSequenceFromPosition((int)(SequentialPlaybackContent.CurrentSequence + 1));
            var dataTime = SequentialPlaybackContent.VideoTime;

            // The slider moves only when the video time lies inside the current sequence;
            // otherwise it stays where it is.
            if ((currentSequence != null) && dataTime >= currentSequence.StartTime && dataTime <= currentSequence.EndTime)
            {
                // Integer percent: at 10:03 in a sequence from 10:00 to 10:10 this gives 30, so
                // sequence index 2 yields 230.
                var currentSeqProgressPercent = (SequentialPlaybackContent.VideoTime - currentSequence.StartTime).Ticks * 100L / (currentSequence.EndTime - currentSequence.StartTime).Ticks;
                var currentTotalSeqProgressPercent = (double)(SequentialPlaybackContent.CurrentSequence * 100 + currentSeqProgressPercent);

                // At a sequence's EndTime the percent reaches 100; for the last of 3 sequences
                // that gives 300, which is clamped to 299.
                if (currentTotalSeqProgressPercent > m_sliderSequences.Maximum)
                    currentTotalSeqProgressPercent = m_sliderSequences.Maximum;

                SliderPosition = currentTotalSeqProgressPercent;
            }
        }

        private void UpdateSliderTooltip()
        {
            // If the time zone service, the sequence, the time or the camera cannot be found, the
            // tooltip keeps its previous text.
            var timeZoneService = (Workspace as IWorkspace).Services.Get<ITimeZoneService>();
            if ((m_tileRecording != null) && timeZoneService != null)
            {
                var sequenceIndex = GetSliderSequencePosition();
                var sequence = m_tileRecording.Edit.GetSequenceFromPosition((int)(sequenceIndex + 1));

                var currentTime = GetSliderTime();
                if ((sequence != null) && currentTime != DateTime.MinValue)
                {
                    // The camera is looked up from the sequence's Source, and the same Source is
                    // used to pick the time zone for the conversion.
                    var camera = Proxy.EntityManager.GetEntity<IBOCamera>(sequence.Source);
                    if (camera != null)
                    {
                        var localizedTime = timeZoneService.ConvertDateTimeToLocalString(currentTime, sequence.Source, Synergis.Common.Interfaces.Services.DateTimeType.DateAndTime);
                        SliderTooltip = $"{camera.Name}\r\n{localizedTime}";
                    }
                }
            }
        }

        private void OnVideoTimeChanged(object sender, EventArgs e)
        {
            // While the user drags the slider, the content's time updates are ignored so they do
            // not override the drag.
            if (m_seeking)
            {
                return;
            }

            UpdateSliderPosition();
        }

        #endregion
    }
}
