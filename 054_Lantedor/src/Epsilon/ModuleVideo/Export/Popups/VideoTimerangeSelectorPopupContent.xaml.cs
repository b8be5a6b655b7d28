/*
 * A WPF control for picking an export time range on a timeline around a video sequence. Initialize
 * passes the workspace time zone service to the XAML converter, stores the sequence, initializes
 * the timeline on first use and subscribes to its range changes. It then frames the visible window
 * around the sequence and preselects it. RefreshSequences runs at the end of Initialize and after
 * every time-range change. Dispose unhooks and releases the timeline.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Reporting.Video.Contents;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.Platform.Windows.Controls.Timeline;
using Lantedor.Windows.Controls;
using Lantedor.VideoSurveillance.Common;
using Lantedor.Platform.Windows.Controls.Timeline.Specialized;
using Lantedor.Epsilon.ModuleVideo.Export.Contents;

namespace Lantedor.Epsilon.ModuleVideo.Export.Popups
{
	/// <summary>Logique d'interaction pour VideoTimerangeSelectorPopupContent.xaml</summary>
	public partial class VideoTimerangeSelectorPopupContent : UserControl, IDisposable
	{
		public static readonly DependencyProperty CurrentSequenceProperty = DependencyProperty.Register(
			"CurrentSequence", typeof(IVideoContentSequence), typeof(VideoTimerangeSelectorPopupContent));

		public IVideoContentSequence CurrentSequence
		{
			get { return (IVideoContentSequence)GetValue(CurrentSequenceProperty); }
			set { SetValue(CurrentSequenceProperty, value); }
		}

		public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(VideoTimerangeSelectorPopupContent), new PropertyMetadata(false));

        #region Fields

        private Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService m_serviceTimeZone;
		/// <summary>
		/// Guards the timeline's one-time setup, so repeated Initialize calls reuse it without
		/// attaching a second TimeRangeChanged handler.
		/// </summary>
		private bool m_isTimelineInitialized;
		#endregion

		#region Constructor, dispose, finalizer
		public VideoTimerangeSelectorPopupContent()
		{
			InitializeComponent();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the disposing path touches the timeline; the finalizer passes false, so it does
		/// nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
            if (disposing)
            {
                if (m_timeline != null)
                {
                    m_timeline.TimeRangeChanged -= OnTimeRangeChanged;
                    m_timeline.Dispose();
                    // Clearing the field makes a second Dispose a no-op.
                    m_timeline = null;
                }
            }
		}

		~VideoTimerangeSelectorPopupContent()
		{
			Dispose(false);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Reloads the sequences for the new visible window.
		/// </summary>
		private void OnTimeRangeChanged(object sender, EventArgs eventArgs)
		{
			RefreshSequences();
		}

		public void Initialize(IVideoContentSequence selectedSequence, IVideoFile file,
			Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
		{
			m_serviceTimeZone = workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService>();
			// If the resource is missing or of another type, the converter setup is skipped.
			var converter = Resources[@"UtcToLocalTimeConverter"] as UtcToLocalTimeConverter;
            if (converter != null)
            {
	            converter.TimeZoneService = m_serviceTimeZone;
	            converter.EntityGuid = selectedSequence.CameraGuid;
            }

			CurrentSequence = selectedSequence;

			if (!m_isTimelineInitialized)
			{
				m_timeline.Initialize(workspace);
				m_timeline.TimeRangeChanged += OnTimeRangeChanged;
				m_isTimelineInitialized = true;
			}

            // An unset range (begin at MaxValue or end at MinValue) counts as zero length.
            // Example: 10:00:00 to 10:00:30 gives 30 s.
            var seqDuration = CurrentSequence.BeginTime != DateTime.MaxValue && CurrentSequence.EndTime != DateTime.MinValue ? CurrentSequence.EndTime.Subtract(CurrentSequence.BeginTime) : TimeSpan.Zero;
            if(seqDuration.TotalSeconds < 0) // if the export is from live the start and end time can be inverted
			{
                // Collapsing the end onto the begin leaves a zero duration.
                CurrentSequence.EndTime = CurrentSequence.BeginTime;
                seqDuration = CurrentSequence.EndTime.Subtract(CurrentSequence.BeginTime);
            }
                

			m_timeline.BeginInit();
			if (file != null)
			{
				m_timeline.ContentGroup = new TileContentGroup
				{
					Current = VideoFileContent.Build(file)
				};
			}

			m_timeline.EntityGuid = CurrentSequence.CameraGuid;
			m_timeline.EndTime = m_timeline.BeginTime + new TimeSpan(0, 0, 0, 1); //one second data

			// The playhead goes to the middle of the sequence, with seconds truncated: 30 s gives
			// 10:00:15, and 7.9 s gives a 3 s offset.
			m_timeline.CurrentTime = CurrentSequence.BeginTime + new TimeSpan(0, 0, (int)(seqDuration.TotalSeconds/2));
			if (seqDuration.TotalSeconds < 0)
			{
				m_timeline.CurrentTime = CurrentSequence.EndTime - new TimeSpan(0, 0, (int)(seqDuration.TotalSeconds / 2));
				m_timeline.BeginTime = CurrentSequence.EndTime - new TimeSpan(0, 0, 0, 2);
				m_timeline.EndTime = CurrentSequence.BeginTime + new TimeSpan(0, 0, 0, 2);
			}
			else if (seqDuration.TotalSeconds < 5)
			{
				// Sequences under 5 s, including zero-length ones, get one second of padding on
				// each side: 10:00:00–10:00:03 shows 09:59:59–10:00:04.
				m_timeline.BeginTime = CurrentSequence.BeginTime - new TimeSpan(0, 0, 0, 1);
				m_timeline.EndTime = CurrentSequence.EndTime + new TimeSpan(0, 0, 0, 1);
			}
			else
			{
				// Longer sequences are padded by a fifth of their duration, truncated: 30 s gives
				// 6 s, so the window is 09:59:54–10:00:36.
				m_timeline.BeginTime = CurrentSequence.BeginTime - new TimeSpan(0, 0, 0, (int)(seqDuration.TotalSeconds/5));
				m_timeline.EndTime = CurrentSequence.EndTime + new TimeSpan(0, 0, 0, (int)(seqDuration.TotalSeconds / 5));
			}

			m_timeline.IsLoopEnabled = true;
			// A positive duration preselects the whole sequence. Otherwise the selection is empty
			// at the playhead, which then equals BeginTime.
			if (seqDuration.TotalSeconds > 0)
			{
				m_timeline.SelectionStart = CurrentSequence.BeginTime;
				m_timeline.SelectionEnd = CurrentSequence.EndTime;
			}
			else
			{
				m_timeline.SelectionStart = m_timeline.CurrentTime;
				m_timeline.SelectionEnd = m_timeline.CurrentTime;
			}

			m_timeline.EndInit();

			// Runs after EndInit, so the query uses the final window and selection.
			RefreshSequences();
		}

		private void RefreshSequences()
		{
			// A video file conversion has no archive to query, so the current selection is handed
			// back to the timeline as the single available range, under an empty guid.
			if (CurrentSequence is VideoExportSequence seq && seq.IsVideoFileConversion) 
            {
				//refresh video file
				m_timeline.LaunchQuery();
				m_timeline.AcceptSequences(Guid.Empty, m_timeline.SelectionStart, m_timeline.SelectionEnd, new List<IDateTimeRange>{new DateTimeRange(m_timeline.SelectionStart, m_timeline.SelectionEnd)});
                return;
            }

            // Asks for the camera's recorded sequences across the visible window, limited to the
            // sequence's archive source.
            m_timeline.DataProvider.RefreshSequences(CurrentSequence.CameraGuid, m_timeline.BeginTime, m_timeline.EndTime, new List<Guid> { CurrentSequence.ArchiveSourceGuid });
		}
		#endregion
	}
}
