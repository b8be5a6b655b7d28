/*
 * Runs a fixed four-page PTZ calibration wizard, showing one PtzCalibrationStep at a time and
 * exposing its progress, video overlay and PTZ locking as dependency properties. The constructor
 * builds the pages and sums their inner step counts, but nothing is shown until Initialize hands
 * both presenters to every page and opens page 0. Only the displayed page is subscribed; its next,
 * previous, cancel, close and inner-step events call GoToCalibrationStep or advance CurrentStep.
 * Property callbacks turn changes into ProgressDescription text and the
 * CalibrationStepOverlayChanged and IsLockingPtzControlsChanged events.
 */
namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using Lantedor.Epsilon.Common.Interfaces.Workspace;
  using Lantedor.Sentinel.Common.Interfaces.Video;
  using Lantedor.Sentinel.Resources;
  using Lantedor.Synergis.Common.Interfaces.Tiles;

  /// <summary>
  /// Handles a PTZ calibration through a sequence of calibration steps.
  /// </summary>
  public partial class PtzCalibrationControl : IDisposable
  {
    public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(PtzControlPresenter), typeof(PtzCalibrationControl), new UIPropertyMetadata(null));
    public static readonly DependencyProperty CalibrationPresenterProperty = DependencyProperty.Register("CalibrationPresenter", typeof(AbsolutePtzCalibrationPresenter), typeof(PtzCalibrationControl), new UIPropertyMetadata(null));
    public static readonly DependencyProperty CalibrationStepOverlayProperty = DependencyProperty.Register("CalibrationStepOverlay", typeof(UserControl), typeof(PtzCalibrationControl), new UIPropertyMetadata(null, OnCalibrationStepOverlayPropertyChanged));
    public static readonly DependencyProperty IsLockingPtzControlsProperty = DependencyProperty.Register("IsLockingPtzControls", typeof(bool), typeof(PtzCalibrationControl), new UIPropertyMetadata(false, OnIsLockingPtzControlsPropertyChanged));
    public static readonly DependencyProperty ProgressDescriptionProperty = DependencyProperty.Register("ProgressDescription", typeof(string), typeof(PtzCalibrationControl), new UIPropertyMetadata(string.Empty));
    public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.Register("CurrentStep", typeof(int), typeof(PtzCalibrationControl), new UIPropertyMetadata(0, OnCurrentStepPropertyChanged));
    /// <summary>
    /// Shares the CurrentStep callback, so a change to either value rebuilds ProgressDescription.
    /// </summary>
    public static readonly DependencyProperty TotalStepsProperty = DependencyProperty.Register("TotalSteps", typeof(int), typeof(PtzCalibrationControl), new UIPropertyMetadata(0, OnCurrentStepPropertyChanged));
    /// <summary>
    /// Pages in display order; the list index is the page number held in m_currentPage. Dispose
    /// empties it.
    /// </summary>
    private readonly List<PtzCalibrationStep> m_ptzCalibrationPages;
    /// <summary>
    /// The page currently shown and subscribed; null until the first GoToCalibrationStep.
    /// </summary>
    private PtzCalibrationStep m_currentCalibrationControl;
    private int m_currentPage;
    public PtzControlPresenter Presenter
    {
      get { return (PtzControlPresenter)GetValue(PresenterProperty); }

      set { SetValue(PresenterProperty, value); }
    }

    public AbsolutePtzCalibrationPresenter CalibrationPresenter
    {
      get { return (AbsolutePtzCalibrationPresenter)GetValue(CalibrationPresenterProperty); }

      set { SetValue(CalibrationPresenterProperty, value); }
    }

    public UserControl CalibrationStepOverlay
    {
      get { return (UserControl)GetValue(CalibrationStepOverlayProperty); }

      set { SetValue(CalibrationStepOverlayProperty, value); }
    }

    public bool IsLockingPtzControls
    {
      get { return (bool)GetValue(IsLockingPtzControlsProperty); }

      set { SetValue(IsLockingPtzControlsProperty, value); }
    }

    public string ProgressDescription
    {
      get { return (string)GetValue(ProgressDescriptionProperty); }

      set { SetValue(ProgressDescriptionProperty, value); }
    }

    public int CurrentStep
    {
      get { return (int)GetValue(CurrentStepProperty); }

      set { SetValue(CurrentStepProperty, value); }
    }

    public int TotalSteps
    {
      get { return (int)GetValue(TotalStepsProperty); }

      set { SetValue(TotalStepsProperty, value); }
    }

    /// <summary>
    /// Plain property with no change notification; it is copied from the shown page's
    /// AllowPanTiltOnly on every page change.
    /// </summary>
    public bool OnlyAcceptPanTilt { get; set; }

    /// <summary>
    /// Occurs when the calibration step overlay has been changed.
    /// </summary>
    public event EventHandler<EventArgs<UserControl>> CalibrationStepOverlayChanged;

    /// <summary>
    /// Occurs when IsLockingPtzControls property has changed.
    /// </summary>
    public event EventHandler<EventArgs<bool>> IsLockingPtzControlsChanged;

    /// <summary>
    /// Raised when the current calibration step requests to close.
    /// </summary>
    public event EventHandler CanClose;

    #region Life and death

    /// <summary>
    /// Initializes a new instance of the <see cref="PtzCalibrationControl"/> class.
    /// </summary>

    public PtzCalibrationControl()
    {
      InitializeComponent();

      CalibrationPresenter = new AbsolutePtzCalibrationPresenter();
      Presenter = new PtzControlPresenter();
      m_ptzCalibrationPages = new List<PtzCalibrationStep>
      {
        new TestAbsolutePtz(false),
        new ComputePtzBoundaries(),
        new FOVCalibrationInput { RectangleCorner = RectangleCorner.BottomLeft },
        new FOVCalibrationInput { RectangleCorner = RectangleCorner.TopRight }
      };

      // Each assignment fires the shared callback. For example, if the pages reported 1, 2, 1 and
      // 1 inner steps, the sum is 5 and TotalSteps ends at 4, which matches the last page's
      // starting CurrentStep of 1+2+1.
      TotalSteps = 0;
      foreach (PtzCalibrationStep step in m_ptzCalibrationPages)
      {
        TotalSteps += step.InnerStepCount;
      }

      TotalSteps--; //we start counting at step 0, so we must take 1 less for the count

      // No page is subscribed or displayed yet; Initialize opens page 0.
      CurrentStep = 0;
      m_currentPage = 0;
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        CalibrationPresenter.Dispose();
        foreach (PtzCalibrationStep ptzCalibrationPage in m_ptzCalibrationPages)
        {
          ptzCalibrationPage.Dispose();
        }
        // With the list empty, GoToCalibrationStep's bounds check fails for every non-negative
        // index, so later navigation shows nothing.
        m_ptzCalibrationPages.Clear();
      }
    }

    #endregion

    /// <summary>
    /// Initialize the presenter.
    /// </summary>
    /// <param name="workspace">The PTZ's corresponding workspace.</param>
    /// <param name="cameraGuid">The PTZs corresponding camera guid.</param>
    /// <param name="videoContent">The video content of the camera.</param>
    /// <param name="videoViewer">The video viewer currently displaying the video.</param>
    /// <param name="contentGroup">The content group for the aux commands.</param>

    internal void Initialize(IWorkspace workspace, Guid cameraGuid, IVideoContent videoContent, IVideoViewer videoViewer, ITileContentGroup contentGroup)
    {
      // The presenters are initialized before the pages receive them, and the pages receive them
      // before GoToCalibrationStep(0) runs page 0's show actions, so those actions can use both
      // presenters.
      Presenter.Initialize(workspace);
      CalibrationPresenter.Initialize(workspace, cameraGuid, videoContent, videoViewer);
      CalibrationPresenter.UseCoordinatesControls = true;
      Presenter.SetCurrentData(videoContent);
      Presenter.Data = contentGroup;

      foreach (PtzCalibrationStep calibrationControl in m_ptzCalibrationPages)
      {
        calibrationControl.CalibrationPresenter = CalibrationPresenter;
        calibrationControl.PtzPresenter = Presenter;
      }

      // On the first call m_currentCalibrationControl is null, so nothing is unsubscribed; calling
      // Initialize again re-shows page 0.
      GoToCalibrationStep(0);
    }

    /// <summary>
    /// Subscribes the specified calibration step.
    /// </summary>
    /// <param name="calibrationStep">The calibration step.</param>
    private void SubscribeCalibrationStep(PtzCalibrationStep calibrationStep)
    {
      if (calibrationStep != null)
      {
        calibrationStep.NextPageRequested += OnNextPageRequested;
        calibrationStep.PreviousPageRequested += OnPreviousPageRequested;
        calibrationStep.CancelRequested += OnCancelRequested;
        calibrationStep.CloseRequested += OnCloseCalibrationRequested;
        calibrationStep.InnerStepChanged += OnCalibrationStepInnerStepChanged;
      }
    }

    private void UnSubscribeCalibrationPage(PtzCalibrationStep calibrationStep)
    {
      if (calibrationStep != null)
      {
        calibrationStep.NextPageRequested -= OnNextPageRequested;
        calibrationStep.PreviousPageRequested -= OnPreviousPageRequested;
        calibrationStep.CancelRequested -= OnCancelRequested;
        calibrationStep.CloseRequested -= OnCloseCalibrationRequested;
        calibrationStep.InnerStepChanged -= OnCalibrationStepInnerStepChanged;
      }
    }

    /// <summary>
    /// An index at or above the page count is ignored. Callers only pass values from 0 upward.
    /// </summary>
    private void GoToCalibrationStep(int calibrationPage)
    {
      if (calibrationPage < m_ptzCalibrationPages.Count)
      {
        // The old page is detached first so only the visible page's requests drive navigation.
        // Re-entering the same page unsubscribes before subscribing again, so its handlers are
        // never attached twice.
        UnSubscribeCalibrationPage(m_currentCalibrationControl);

        m_currentPage = calibrationPage;

        // CurrentStep is the sum of the inner step counts of all earlier pages. For example, going
        // to page 2 after pages of 1 and 2 inner steps gives 3.
        int stepCounter = 0;
        for (int i = 0; i < calibrationPage; i++)
        {
          stepCounter += m_ptzCalibrationPages[i].InnerStepCount;
        }
        CurrentStep = stepCounter;

        m_currentCalibrationControl = m_ptzCalibrationPages[m_currentPage];
        SubscribeCalibrationStep(m_currentCalibrationControl);
        m_actualCalibrationPage.Content = m_currentCalibrationControl;
        // Assigning a different overlay fires the property callback, which raises
        // CalibrationStepOverlayChanged.
        CalibrationStepOverlay = m_currentCalibrationControl.VideoOverlayUserControl;
        IsLockingPtzControls = m_currentCalibrationControl.LockPtzManipulation;
        OnlyAcceptPanTilt = m_currentCalibrationControl.AllowPanTiltOnly;
        // Locked with pan/tilt-only allows pan/tilt but no zoom. Unlocked and not pan/tilt-only
        // allows both. Locked and not pan/tilt-only allows neither.
        CalibrationPresenter.CanPanTilt = OnlyAcceptPanTilt || !IsLockingPtzControls;
        CalibrationPresenter.CanZoom = (!IsLockingPtzControls && !OnlyAcceptPanTilt);

        // Opening page 2 gives it page 1's ReturnToThisStepString; pages 0 and 1 get null.
        int previousPage = m_currentPage - 1;
        if (previousPage > 0)
        {
          m_currentCalibrationControl.GoPreviousStepString = m_ptzCalibrationPages[previousPage].ReturnToThisStepString;
        }
        else
        {
          m_currentCalibrationControl.GoPreviousStepString = null;
        }
        // Runs last, after the events, overlay, permissions and previous-step text are all set for
        // this page.
        m_currentCalibrationControl.DoPageShowActions();
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "1", Justification = "Pattern")]
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0", Justification = "Pattern")]
    private void OnCancelRequested(object sender, EventArgs e)
    {
      // The config is reloaded before page 0 is shown, so page 0's show actions see the reloaded
      // presenter state.
      CalibrationPresenter.LoadConfig();
      GoToCalibrationStep(0);
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "1", Justification = "Pattern")]
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0", Justification = "Pattern")]
    private void OnPreviousPageRequested(object sender, EventArgs e)
    {
      // A request on page 0 is ignored.
      if (m_currentPage > 0)
      {
        GoToCalibrationStep(m_currentPage - 1);
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "1", Justification = "Pattern")]
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0", Justification = "Pattern")]
    private void OnNextPageRequested(object sender, EventArgs e)
    {
      // Wraps around: with four pages, Next on page 3 gives (3+1) % 4 = 0 and returns to the first
      // page.
      GoToCalibrationStep((m_currentPage + 1) % m_ptzCalibrationPages.Count);
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0", Justification = "Pattern")]
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "1", Justification = "Pattern")]
    private void OnCloseCalibrationRequested(object sender, EventArgs e)
    {
      // Forwards the step's event arguments with this control as sender; with no subscriber
      // nothing happens.
      if (CanClose != null)
      {
        CanClose(this, e);
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "1", Justification = "Pattern")]
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0", Justification = "Pattern")]
    private void OnCalibrationStepInnerStepChanged(object sender, EventArgs<int> e)
    {
      // Adds one per event whatever value e carries. GoToCalibrationStep recomputes CurrentStep
      // from page boundaries, so moving back and forward restarts the count at the page's start.
      CurrentStep++;
    }

    /// <summary>
    /// WPF property callbacks are static, so this casts the sender and passes the change to the
    /// instance method.
    /// </summary>
    private static void OnCalibrationStepOverlayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ptzCalibrationControl = d as PtzCalibrationControl;
      if (ptzCalibrationControl != null)
      {
        ptzCalibrationControl.OnCalibrationStepOverlayPropertyChanged(e);
      }
    }

    private void OnCalibrationStepOverlayPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      if (CalibrationStepOverlayChanged != null)
      {
        // The property is typed UserControl, so this is null only when the overlay was cleared,
        // and handlers then receive null.
        var value = e.NewValue as UserControl;
        CalibrationStepOverlayChanged(this, new EventArgs<UserControl>(value));
      }
    }

    private static void OnCurrentStepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ptzCalibrationControl = d as PtzCalibrationControl;
      if (ptzCalibrationControl != null)
      {
        ptzCalibrationControl.OnCurrentStepPropertyChanged(e);
      }
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0", Justification = "Pattern")]
    private void OnCurrentStepPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      // CurrentStep and TotalSteps are passed as format arguments 0 and 1 to the localized format
      // string.
      ProgressDescription = string.Format(TLanguage.GetString(2413), CurrentStep, TotalSteps);
    }

    private static void OnIsLockingPtzControlsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ptzCalibrationControl = d as PtzCalibrationControl;
      if (ptzCalibrationControl != null)
      {
        ptzCalibrationControl.OnIsLockingPtzControlsPropertyChanged(e);
      }
    }

    private void OnIsLockingPtzControlsPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      // The event is raised only when there is a subscriber and the new value is a bool.
      if (IsLockingPtzControlsChanged != null && e.NewValue is bool)
      {
        var value = (bool)e.NewValue;
        IsLockingPtzControlsChanged(this, new EventArgs<bool>(value));
      }
    }
  }
}
