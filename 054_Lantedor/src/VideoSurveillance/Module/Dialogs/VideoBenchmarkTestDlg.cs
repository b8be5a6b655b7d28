/*
 * Runs the video service's benchmark test and shows its progress, a status text, and the maximum
 * 1080p frame rate reported for each video card. Initialize gets the video service from the
 * workspace and subscribes to its progress event, and Dispose unsubscribes. The Run button needs
 * Initialize to have found a service. IsTestRunning, TestProgress and TestResult are dependency
 * properties for the view, and MaxFrameRates holds the per-card rows.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Lantedor.VideoSurveillance.Module.Dialogs
{
	public partial class VideoBenchmarkTestDlg : WorkspaceWindow
	{
		/// <summary>
		/// One result row: a card name from the benchmark's per-card map, paired with its maximum
		/// 1080p frame rate.
		/// </summary>
		public class FrameRateItem
		{
			public string VideoCard { get; set; }

			public int FrameRate { get; set; }
		}

		public static readonly DependencyProperty IsTestRunningProperty = DependencyProperty.Register("IsTestRunning", typeof(bool), typeof(VideoBenchmarkTestDlg), new PropertyMetadata(false));

		public static readonly DependencyProperty TestProgressProperty = DependencyProperty.Register("TestProgress", typeof(int), typeof(VideoBenchmarkTestDlg), new PropertyMetadata(0));

		public static readonly DependencyProperty TestResultProperty = DependencyProperty.Register("TestResult", typeof(string), typeof(VideoBenchmarkTestDlg), new PropertyMetadata(string.Empty));

		private IVideoService m_videoService;

		private ObservableCollection<FrameRateItem> m_maxFrameRates = new ObservableCollection<FrameRateItem>();


		public bool IsTestRunning
		{
			get
			{
				return (bool)GetValue(IsTestRunningProperty);
			}
			set
			{
				SetValue(IsTestRunningProperty, value);
			}
		}

		public int TestProgress
		{
			get
			{
				return (int)GetValue(TestProgressProperty);
			}
			set
			{
				SetValue(TestProgressProperty, value);
			}
		}

		public string TestResult
		{
			get
			{
				return (string)GetValue(TestResultProperty);
			}
			set
			{
				SetValue(TestResultProperty, value);
			}
		}

		public ObservableCollection<FrameRateItem> MaxFrameRates
		{
			get
			{
				return m_maxFrameRates;
			}
		}

		public VideoBenchmarkTestDlg()
		{
			InitializeComponent();
			base.FlowDirection = TLanguage.CultureFlowDirection;
		}

		private void OnButtonCloseClicked(object sender, RoutedEventArgs e)
		{
			// Hides instead of closing, so the window and its progress subscription stay alive for
			// the next run.
			Hide();
		}

		private async void OnButtonRunClicked(object sender, RoutedEventArgs e)
		{
			// Before Initialize, or when the workspace has no video service, clicking Run does
			// nothing.
			if (m_videoService == null)
			{
				return;
			}
			IsTestRunning = true;
			// Rows from the previous run are cleared first, so the list holds only the latest
			// results.
			m_maxFrameRates.Clear();
			try
			{
				Lantedor.VideoSurveillance.Common.Definitions.BenchmarkResultInfo benchmarkResult = await m_videoService.RunBenchmarkTest();
				TestResult = TLanguage.GetString(268435821);
				// A null per-card map still counts as a successful run, and the list simply stays
				// empty.
				if (benchmarkResult.MaxFrameRatesAt1080PPerCard != null)
				{
					foreach (KeyValuePair<string, int> item in benchmarkResult.MaxFrameRatesAt1080PPerCard)
					{
						m_maxFrameRates.Add(new FrameRateItem
						{
							VideoCard = item.Key,
							FrameRate = item.Value
						});
					}
				}
			}
			catch (Exception)
			{
				// An exception from the run shows the failure text instead of escaping this async
				// void handler.
				TestResult = TLanguage.GetString(268435822);
			}
			// Reached on both the success and the failure path, so the running flag is cleared
			// either way.
			IsTestRunning = false;
		}

		private void OnTestProgressChanged(object sender, int percentage)
		{
			// The percentage drives the progress value and is also formatted into the status text;
			// for example, 40 fills the string's placeholder with 40.
			TestProgress = percentage;
			TestResult = string.Format(TLanguage.GetString(268435823), percentage);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && m_videoService != null)
			{
				m_videoService.BenchmarkTestProgressChanged -= OnTestProgressChanged;
			}
		}

		public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
		{
			base.Initialize(workspace);
			m_videoService = ((IWorkspace)workspace).Services.Get<IVideoService>();
			if (m_videoService != null)
			{
				m_videoService.BenchmarkTestProgressChanged += OnTestProgressChanged;
			}
		}
	}
}
