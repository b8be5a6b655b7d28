using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Lantedor.Concurrency;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Themes;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Presentation.EventArgs;
using Media3D = System.Windows.Media.Media3D;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
    /// <summary>
    /// Interaction logic for ComputePtzBoundaries.xaml
    /// </summary>
    public partial class ComputePtzBoundaries
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for <see cref="IsCalculationCompleted"/>
        /// </summary>
        public static readonly DependencyProperty IsCalculationCompletedProperty = DependencyProperty.Register(
            nameof(IsCalculationCompleted),
            typeof(bool),
            typeof(ComputePtzBoundaries),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Dependency property for <see cref="CurrentStepDescription"/>
        /// </summary>
        public static readonly DependencyProperty CurrentStepDescriptionProperty = DependencyProperty.Register(
            nameof(CurrentStepDescription),
            typeof(string),
            typeof(ComputePtzBoundaries),
            new UIPropertyMetadata(string.Empty));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether or not the calculation is complete.
        /// This is used in the step preparation process.
        /// </summary>
        public bool IsCalculationCompleted
        {
            get
            {
                return (bool)GetValue(IsCalculationCompletedProperty);
            }
            set
            {
                SetValue(IsCalculationCompletedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the currently running step's description.
        /// </summary>
        public string CurrentStepDescription
        {
            get
            {
                return (string)GetValue(CurrentStepDescriptionProperty);
            }
            set
            {
                SetValue(CurrentStepDescriptionProperty, value);
            }
        }

        public override string ReturnToThisStepString => TLanguage.GetString(8848);

        /// <summary>
        /// Gets the number of sub steps in this step.
        /// </summary>
        public override int InnerStepCount => 4;

        private readonly List<Media3D.Point3D> m_cumulatedCoordinates = new List<Media3D.Point3D>();
        private readonly ManualResetEvent m_movingResetEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent m_stoppedResetEvent = new ManualResetEvent(false);

        private bool IsPtzMoving
        {
            get
            {
                bool isPtzMoving = false;

                Dispatcher.Invoke(() =>
                {
                    isPtzMoving = PtzPresenter.IsPtzMoving;
                });

                return isPtzMoving;
            }
        }

        /// <summary>
        /// Indicates if the bounds calibration is ongoing or was halted following a PTZ configuration timeout.
        /// </summary>
        private bool m_isCancelRequested;

        private double? m_minimumTiltBound;
        private double? m_maximumTiltBound;
        private bool m_invertTiltAxis;
        private bool m_invertPanAxis;
        private double? m_minimumPanBound;
        private double? m_maximumPanBound;
        private bool m_wrapPan;
        private FlipMode m_tiltFlipMode;
        private double m_maximumZoomBound;
        private double m_minimumZoomBound;
        private Media3D.Point3D m_ptzSpeed;
        private DateTime? m_lastCoordinateFetchedTime;
        private Media3D.Point3D? m_lastCoordinateFetched;

        #endregion

        #region Constructors/destructor/initialization

        /// <summary>
        /// Constructor
        /// </summary>
        public ComputePtzBoundaries()
        {
            InitializeComponent();

            LockPtzManipulation = true;
            AllowPanTiltOnly = false;
        }

        /// <summary>
        /// Disposes resources.
        /// </summary>
        /// <param name="disposing">
        /// True if disposing, false if not.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && PtzPresenter != null)
            {
                PtzPresenter.PtzMovingChanged -= OnPtzMovingChanged;
                PtzPresenter.CurrentCoordinatesChanged -= OnPtzCurrentCoordinatesChanged;
            }

            // Always passes true to the base, whatever value of disposing was received.
            base.Dispose(true);
        }

        #endregion

        /// <summary>
        /// Action to perform when the page is shown to the user.
        /// </summary>
        public override void DoPageShowActions()
        {
            m_isCancelRequested = false;
            m_minimumTiltBound = null;
            m_maximumTiltBound = null;
            m_minimumPanBound = null;
            m_maximumPanBound = null;
            m_invertTiltAxis = false;
            m_invertPanAxis = false;
            m_wrapPan = false;
            m_tiltFlipMode = FlipMode.None;
            IsCalculationCompleted = false;
            // The calibration runs through Callflow off the UI thread, so every presenter access
            // in it goes through Dispatcher.Invoke and the waits below block only this flow.
            Callflow.CreateContinuation(StartBoundariesCalculation());
        }

        private IEnumerator<IContinuation> StartBoundariesCalculation()
        {
            InitializePtzBoundsCalibration();

            // Inner steps 2 to 4 match zoom, tilt and pan, out of InnerStepCount 4.
            Dispatcher.Invoke(() => FireInnerStepChanged(2));

            FindZoomBounds();

            Dispatcher.Invoke(() => FireInnerStepChanged(3));

            FindTiltBounds();

            Dispatcher.Invoke(() => FireInnerStepChanged(4));

            FindPanBounds();

            if (!m_isCancelRequested)
            {
                UpdateCurrentStepDescription(TLanguage.GetString(8711));
            }

            // CompleteComputeBoundaries either commits the results or cancels, depending on
            // whether a halt happened in any step.
            Dispatcher.Invoke(CompleteComputeBoundaries);

            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Performs the initial PTZ movement needed to determine if the configuration is valid.
        /// </summary>
        private void InitializePtzBoundsCalibration()
        {
            UpdateCurrentStepDescription(TLanguage.GetString(8710) + " " + AppearanceManager.LabelEllipsisDelimiter);

            // A short zoom and tilt move both ways, 200 ms each, followed by a full stop, so later
            // waits begin from a known stopped state.
            SetPtzSpeed(0, 100, 100);
            Thread.Sleep(200);
            SetPtzSpeed(0, -100, -100);
            Thread.Sleep(200);

            StopPtzDisplacement();
            WaitUntilStopped();
        }

        private void FindZoomBounds()
        {
            if (m_isCancelRequested)
            {
                return;
            }

            UpdateCurrentStepDescription(TLanguage.GetString(8712) + AppearanceManager.LabelEllipsisDelimiter);
            //Zooming in to initialize maximum
            SetPtzSpeed(0, 0, 100);
            // Full zoom in; the position after it stops is taken as the maximum zoom factor.
            if (WaitUntilMoving())
            {
                WaitUntilStopped();
            }
            StopPtzDisplacement();
            Dispatcher.Invoke(() => m_maximumZoomBound = PtzPresenter.CurrentPTZPosition.Z);

            if (m_isCancelRequested)
            {
                return;
            }

            UpdateCurrentStepDescription(TLanguage.GetString(8713) + AppearanceManager.LabelEllipsisDelimiter);
            // Zoom out is issued up to twice because the camera may not respond to the first
            // command.
            SetPtzSpeed(0, 0, -100);
            //It takes a while to start responding hence the double call. Just checking if it starts moving in another way.
            if (WaitUntilMoving())
            {
                WaitUntilStopped();
            }
            //If at 1x
            if (m_isCancelRequested)
            {
                return;
            }
            bool isAt1X = false;
            // A zoom of 1.0001 or less counts as 1x, allowing for rounding in the reported
            // position.
            Dispatcher.Invoke(() => isAt1X = PtzPresenter.CurrentPTZPosition.Z <= 1.0001);
            if (!isAt1X)
            {
                SetPtzSpeed(0, 0, -100);
                if (WaitUntilMoving())
                {
                    WaitUntilStopped();
                }
            }

            //Zoom out again until a manual stop is required. In this case it is because minimum posible FOV is reached
            if (m_isCancelRequested)
            {
                return;
            }

            Dispatcher.Invoke(() => isAt1X = PtzPresenter.CurrentPTZPosition.Z <= 1.0001);
            // Still above 1x after two zoom outs: calibration is halted and the current zoom is
            // kept as the minimum, after a one second pause.
            if (!isAt1X)
            {
                UpdateCurrentStepDescription(TLanguage.GetString(8831) + AppearanceManager.LabelEllipsisDelimiter);
                HaltBoundariesCalibration();
                Thread.Sleep(1000);
            }

            Dispatcher.Invoke(() => m_minimumZoomBound = PtzPresenter.CurrentPTZPosition.Z);
            StopPtzDisplacement();
        }

        private void FindTiltBounds()
        {
            if (m_isCancelRequested)
            {
                return;
            }

            UpdateCurrentStepDescription(TLanguage.GetString(8714) + AppearanceManager.LabelEllipsisDelimiter);

            m_cumulatedCoordinates.Clear();
            // Seeds the sample list with the start position; the coordinate event adds the rest
            // while the axis moves.
            CummulateCurrentPtzPosition();
            SetPtzSpeed(0, 10, 0);
            //It takes a while to start responding hence the double call. Just checking if it starts moving in another way.
            if (WaitUntilMoving())
            {
                WaitUntilStopped();
            }

            //The camera didn't do a full Tilt move: the actual boundaries can be computed.
            double minAngle, maxAngle;
            bool isAscending, hasFlipped, hasWarped;
            // Tilt is driven at +10 first; on a flip, tilt inversion and flip mode are taken from
            // the direction the samples actually moved.
            bool hasResults = AnalyseSample(m_cumulatedCoordinates, Axis.Tilt, out minAngle, out maxAngle, out isAscending, out hasFlipped, out hasWarped);
            if (hasResults)
            {
                if (hasFlipped)
                {
                    m_invertTiltAxis = isAscending;
                    m_tiltFlipMode = isAscending ? FlipMode.Manual : FlipMode.AutoReverse;
                }

                UpdateTiltValues(minAngle, maxAngle);
            }

            // When the first pass found no wrap or no samples, tilt is driven the other way and
            // the bounds are widened with the second pass.
            if (!hasResults || !hasWarped)
            {
                if (m_isCancelRequested)
                {
                    return;
                }

                //The axis might take more time to warp, or not warp at all looking in the opposite direction
                m_cumulatedCoordinates.Clear();
                CummulateCurrentPtzPosition();
                SetPtzSpeed(0, -10, 0);
                //It takes a while to start responding hence the double call. Just checking if it starts moving in another way.
                if (WaitUntilMoving())
                {
                    WaitUntilStopped();
                }

                if (AnalyseSample(m_cumulatedCoordinates, Axis.Tilt, out minAngle, out maxAngle, out isAscending, out hasFlipped, out hasWarped))
                {
                    if (hasFlipped)
                    {
                        m_invertTiltAxis = !isAscending;
                        // The flip mode from the first pass wins; the second pass sets it only
                        // when the first one did not.
                        if (m_tiltFlipMode == FlipMode.None)
                        {
                            m_tiltFlipMode = isAscending ? FlipMode.AutoReverse : FlipMode.Manual;
                        }
                    }

                    UpdateTiltValues(minAngle, maxAngle);
                }
            }

            StopPtzDisplacement();
        }

        private void FindPanBounds()
        {
            if (m_isCancelRequested)
            {
                return;
            }

            UpdateCurrentStepDescription(TLanguage.GetString(8715) + AppearanceManager.LabelEllipsisDelimiter);

            m_cumulatedCoordinates.Clear();
            CummulateCurrentPtzPosition();
            SetPtzSpeed(10, 0, 0);
            //It takes a while to start responding hence the double call. Just checking if it starts moving in another way.
            if (WaitUntilMoving())
            {
                WaitUntilStopped();
            }

            //The camera didn't do a full Pan move: the actual boundaries can be computed.
            double minAngle, maxAngle;
            bool isAscending, hasWrapped, hasWarped;
            bool hasResults = AnalyseSample(m_cumulatedCoordinates, Axis.Pan, out minAngle, out maxAngle, out isAscending, out hasWrapped, out hasWarped);
            if (hasResults)
            {
                if (hasWrapped)
                {
                    m_invertPanAxis = isAscending;
                    m_wrapPan = hasWarped;
                }

                UpdatePanValues(minAngle, maxAngle);
            }

            // As for tilt, a second pass in the opposite direction is run only when the first
            // found no wrap or no samples.
            if (!hasResults || !hasWarped)
            {
                if (m_isCancelRequested)
                {
                    return;
                }

                //The axis might take more time to warp, or not warp at all looking in the opposite direction
                m_cumulatedCoordinates.Clear();
                CummulateCurrentPtzPosition();
                SetPtzSpeed(-10, 0, 0);
                //It takes a while to start responding hence the double call. Just checking if it starts moving in another way.
                if (WaitUntilMoving())
                {
                    WaitUntilStopped();
                }
                if (AnalyseSample(m_cumulatedCoordinates, Axis.Pan, out minAngle, out maxAngle, out isAscending, out hasWrapped, out hasWarped))
                {
                    if (hasWrapped)
                    {
                        m_invertPanAxis = !isAscending;
                        // Pan wrapping stays true if either pass saw a wrap.
                        m_wrapPan = m_wrapPan || hasWarped;
                    }

                    UpdatePanValues(minAngle, maxAngle);
                }
            }

            StopPtzDisplacement();
        }

        private static bool AnalyseSample(IEnumerable<Media3D.Point3D> sampleCoordinates, Axis axisToAnalyse, out double minimumCalculatedAngle, out double maximumCalculatedAngle, out bool isAscending, out bool hasFlipped, out bool hasWarped)
        {
            var hasResults = false;
            isAscending = true;
            hasFlipped = false;
            hasWarped = false;
            minimumCalculatedAngle = 0;
            maximumCalculatedAngle = 0;

            var boundaryElements = GetCalibrationSampleValues(sampleCoordinates, axisToAnalyse);
            if (boundaryElements.Count > 0)
            {
                hasResults = true;
                //Find max elements with a distance of one change
                var ascendingCount = 0;
                var descendingCount = 0;

                var ascInit = false;
                double ascFirstValue = 0;
                double ascFirstValueMemory = 0;

                var descInit = false;
                double descFirstValue = 0;
                double descFirstValueMemory = 0;

                // The secondary axis is the one that is not being driven, so a jump of more than 1
                // in it from the first sample marks a flip; once set, hasFlipped stays true and
                // the ascending/descending counters stop.
                var detectedSecondary = boundaryElements[0].Secondary;
                var previousValue = boundaryElements[0].Primary;
                var minimumCalculatedAngleTest = boundaryElements[0].Primary;
                var maximumCalculatedAngleTest = boundaryElements[0].Primary;

                foreach (var boundaryElement in boundaryElements)
                {
                    if (boundaryElement.Secondary > detectedSecondary + 1 || boundaryElement.Secondary < detectedSecondary - 1)
                    {
                        hasFlipped = true;
                    }

                    if (!hasFlipped)
                    {
                        // A drop in the primary value while driving one way is a wrap: the value
                        // before the drop is kept as the upper end and the value after it as the
                        // lower end, widened over repeated wraps.
                        if (boundaryElement.Primary < previousValue)
                        {
                            if (ascInit)
                            {
                                ascFirstValueMemory = Math.Max(ascFirstValueMemory, previousValue);
                                ascFirstValue = Math.Max(ascFirstValue, boundaryElement.Primary);

                            }
                            else
                            {
                                ascFirstValueMemory = previousValue;
                                ascFirstValue = boundaryElement.Primary;
                            }
                            ascInit = true;

                            if (ascFirstValueMemory % 90 != 0)
                            {
                                // Rounds the upper value up to the next multiple of 90, the +720
                                // shift keeping the int cast a floor for angles down to -720.
                                // Example: 100 gives ((820/90)+1)*90-720 = 180; -30 gives
                                // ((690/90)+1)*90-720 = 0.
                                ascFirstValueMemory = (((int)(ascFirstValueMemory + 720) / 90) + 1) * 90 - 720;
                            }
                            if (ascFirstValue % 90 != 0)
                            {
                                // Rounds the lower value down to a multiple of 90 with the same
                                // +720 shift. Example: 170 gives (890/90)*90-720 = 90; -30 gives
                                // (690/90)*90-720 = -90.
                                ascFirstValue = ((int)(ascFirstValue + 720) / 90) * 90 - 720;
                            }
                        }

                        // A rise is the wrap seen from the other direction, so the roles of the
                        // current and previous value swap compared with the drop case above.
                        if (boundaryElement.Primary > previousValue)
                        {
                            if (descInit)
                            {
                                descFirstValueMemory = Math.Max(descFirstValueMemory, boundaryElement.Primary);
                                descFirstValue = Math.Max(descFirstValue, previousValue);

                            }
                            else
                            {
                                descFirstValueMemory = boundaryElement.Primary;
                                descFirstValue = previousValue;
                            }
                            descInit = true;

                            if (descFirstValueMemory % 90 != 0)
                            {
                                descFirstValueMemory = (((int)(descFirstValueMemory + 720) / 90) + 1) * 90 - 720;
                            }
                            if (descFirstValue % 90 != 0)
                            {
                                descFirstValue = ((int)(descFirstValue + 720) / 90) * 90 - 720;
                            }
                        }

                        if (boundaryElement.Primary > previousValue)
                        {
                            ascendingCount++;
                        }
                        // descendingCount counts every unflipped sample, not only falling ones; it
                        // is the total against which ascendingCount is compared.
                        descendingCount++;
                    }
                    if (maximumCalculatedAngleTest < boundaryElement.Primary)
                    {
                        maximumCalculatedAngleTest = boundaryElement.Primary;
                    }
                    if (minimumCalculatedAngleTest > boundaryElement.Primary)
                    {
                        minimumCalculatedAngleTest = boundaryElement.Primary;
                    }

                    previousValue = boundaryElement.Primary;

                }

                //To compensate incomplete samples we estimate wether Axis is ascending looking at distribution
                isAscending = ascendingCount > ((descendingCount - 1) / 2);

                minimumCalculatedAngle = minimumCalculatedAngleTest;
                maximumCalculatedAngle = maximumCalculatedAngleTest;
                if (hasFlipped)
                {
                    if (isAscending)
                    {
                        //Normalize to multiple of 90
                        if (maximumCalculatedAngleTest % 90 != 0)
                        {
                            // After a flip only the end reached in the travel direction is widened
                            // to a multiple of 90, away from zero. Example: 100 becomes (1+1)*90 =
                            // 180; -100 becomes (-1+0)*90 = -90.
                            maximumCalculatedAngle = ((int)(maximumCalculatedAngleTest / 90.0) + (maximumCalculatedAngleTest < 0 ? 0 : 1)) * 90;
                        }
                    }
                    else
                    {
                        //Normalize to multiple of 90
                        if (minimumCalculatedAngleTest % 90 != 0)
                        {
                            // Rounds the minimum outward to a multiple of 90. Example: -100
                            // becomes (-1-1)*90 = -180; 100 becomes (1+0)*90 = 90.
                            minimumCalculatedAngle = ((int)(minimumCalculatedAngleTest / 90.0) + (minimumCalculatedAngleTest < 0 ? -1 : 0)) * 90;
                        }

                    }
                }
                else if (isAscending & ascInit)
                {
                    hasWarped = true;
                    minimumCalculatedAngle = ascFirstValue;
                    maximumCalculatedAngle = ascFirstValueMemory;

                }
                else if (!isAscending & descInit)
                {
                    hasWarped = true;
                    minimumCalculatedAngle = descFirstValue;
                    maximumCalculatedAngle = descFirstValueMemory;
                }
            }

            return hasResults;
        }

        private void UpdateTiltValues(double min, double max)
        {
            if (!m_minimumTiltBound.HasValue)
            {
                m_minimumTiltBound = min;
            }
            else if (m_minimumTiltBound > min)
            {
                m_minimumTiltBound = min;
            }

            if (!m_maximumTiltBound.HasValue)
            {
                m_maximumTiltBound = max;
            }
            else if (m_maximumTiltBound < max)
            {
                m_maximumTiltBound = max;
            }
        }

        private void UpdatePanValues(double min, double max)
        {
            if (!m_minimumPanBound.HasValue)
            {
                m_minimumPanBound = min;
            }
            else if (m_minimumPanBound > min)
            {
                m_minimumPanBound = min;
            }

            if (!m_maximumPanBound.HasValue)
            {
                m_maximumPanBound = max;
            }
            else if (m_maximumPanBound < max)
            {
                m_maximumPanBound = max;
            }
        }

        /// <summary>
        /// Converts the sampled PTZ coordinates to samples of the given axis.
        /// </summary>
        private static List<BoundaryElementSample> GetCalibrationSampleValues(IEnumerable<Media3D.Point3D> sampleCoordinates, Axis axisToAnalyse)
        {
            return sampleCoordinates.Select(sampleCoordinate => new BoundaryElementSample(sampleCoordinate, axisToAnalyse)).ToList();
        }

        #region Helper classes and methods

        /// <summary>
        /// Stop the PTZ movement.
        /// </summary>
        private void StopPtzDisplacement()
        {
            m_lastCoordinateFetched = null;
            m_lastCoordinateFetchedTime = null;
            m_ptzSpeed = new Media3D.Point3D(0, 0, 0);

            Dispatcher.Invoke(() =>
            {
                PtzPresenter.StopPanTilt();
                PtzPresenter.StopZoom();
            });
        }

        /// <summary>
        /// Start a cumulative PTZ movement.
        /// </summary>
        private void SetPtzSpeed(int pan, int tilt, int zoom)
        {
            Thread.Sleep(10);
            m_lastCoordinateFetched = null;
            m_lastCoordinateFetchedTime = null;
            m_ptzSpeed = new Media3D.Point3D(pan, tilt, zoom);

            Dispatcher.Invoke(() =>
            {
                if (pan != 0 || tilt != 0)
                {
                    PtzPresenter.StartPanTilt(pan, tilt);
                }
                else
                {
                    PtzPresenter.StopPanTilt();
                }

                if (zoom != 0)
                {
                    PtzPresenter.StartZoom(zoom);
                }
                else
                {
                    PtzPresenter.StopZoom();
                }
            });
        }

        /// <summary>
        /// Cummulate the current PTZ position.
        /// </summary>
        private void CummulateCurrentPtzPosition()
        {
            Dispatcher.Invoke(() => m_cumulatedCoordinates.Add(PtzPresenter.CurrentPTZPosition));
        }

        /// <summary>
        /// Update the text of the label describing the current running step for the PTZ calbration.
        /// </summary>
        /// <param name="description">The description to display.</param>
        private void UpdateCurrentStepDescription(string description)
        {
            Dispatcher.Invoke(() => CurrentStepDescription = description);
        }

        /// <summary>
        /// Wait until the PTZ moving is in motion.
        /// </summary>
        /// <returns>True if the wait is completed. False if it timed out.</returns>
        private bool WaitUntilMoving()
        {
            if (!m_isCancelRequested)
            {
                m_movingResetEvent.Reset();
                var isNotStopTimedOut = true;
                // If already moving, first wait up to 10 s for a stop, so that the moving event
                // being waited on belongs to the new command.
                if (IsPtzMoving)
                {
                    m_stoppedResetEvent.Reset();
                    isNotStopTimedOut = m_stoppedResetEvent.WaitOne((int)TimeSpan.FromMilliseconds(10000).TotalMilliseconds);
                }

                if (!IsPtzMoving || isNotStopTimedOut)
                {
                    // Waits up to 30 s for movement; false on timeout. A cancel sets both events,
                    // which ends the wait early.
                    return m_movingResetEvent.WaitOne((int)TimeSpan.FromMilliseconds(30000).TotalMilliseconds);
                }
            }

            // Returns true when cancelled, so callers go on and check m_isCancelRequested
            // themselves.
            return true;//Timed out if false
        }

        /// <summary>
        /// Wait util the PTZ movement has stopped.
        /// </summary>
        /// <returns>True if the wait is completed. False if it timed out.</returns>
        private bool WaitUntilStopped()
        {
            if (!m_isCancelRequested)
            {
                m_stoppedResetEvent.Reset();

                bool isNotMoveTimedOut = true;
                // If not yet moving, waits up to 10 s for motion to start, so that a stop signal
                // seen before the move does not end the wait.
                if (!IsPtzMoving)
                {
                    m_movingResetEvent.Reset();
                    isNotMoveTimedOut = m_movingResetEvent.WaitOne((int)TimeSpan.FromMilliseconds(10000).TotalMilliseconds);
                }


                if (IsPtzMoving || isNotMoveTimedOut)
                {
                    return m_stoppedResetEvent.WaitOne((int)TimeSpan.FromMilliseconds(30000).TotalMilliseconds);
                }
            }

            return true;//Timed out if false
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the compute completion event.
        /// </summary>
        private void CompleteComputeBoundaries()
        {
            if (!m_isCancelRequested)
            {
                CalibrationPresenter.MaxZoomFactor = m_maximumZoomBound;
                // Pan and tilt bounds are written only when a pass produced samples; otherwise the
                // presenter keeps its earlier values.
                if (m_maximumPanBound != null) CalibrationPresenter.MaximumPanAngle = m_maximumPanBound.Value;
                if (m_minimumPanBound != null) CalibrationPresenter.MinimumPanAngle = m_minimumPanBound.Value;
                if (m_maximumTiltBound != null) CalibrationPresenter.MaximumTiltAngle = m_maximumTiltBound.Value;
                if (m_minimumTiltBound != null) CalibrationPresenter.MinimumTiltAngle = m_minimumTiltBound.Value;
                CalibrationPresenter.InvertTiltAxis = m_invertTiltAxis;
                CalibrationPresenter.InvertPanAxis = m_invertPanAxis;
                CalibrationPresenter.TiltFlipMode = m_tiltFlipMode;

                CalibrationPresenter.TiltFlipMode = m_tiltFlipMode;

                RequestNextPage();
            }
            else
            {
                RequestCancel();
            }
        }

        /// <summary>
        /// Restart the initial Move cycle.
        /// </summary>
        /// <param name="sender">The object invoking the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnRestartClick(object sender, RoutedEventArgs e)
        {
            UpdateCurrentStepDescription(TLanguage.GetString(8716) + AppearanceManager.LabelEllipsisDelimiter);
            HaltBoundariesCalibration();
        }

        /// <summary>
        /// Halts the PTZ boundary calibration and puts the calibration wizard in an idle state to wait for new configuration.
        /// </summary>
        private void HaltBoundariesCalibration()
        {
            m_isCancelRequested = true;
            // Setting both events releases any wait in progress so the calculation flow can reach
            // its cancel checks.
            m_stoppedResetEvent.Set();
            m_movingResetEvent.Set();
            StopPtzDisplacement();
        }

        /// <summary>
        /// Handles the change of the PtzPresenter.
        /// </summary>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/></param>
        protected override void OnPtzPresenterPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldPresenter = e.OldValue as PtzControlPresenter;
            if (oldPresenter != null)
            {
                oldPresenter.PtzMovingChanged -= OnPtzMovingChanged;
                oldPresenter.CurrentCoordinatesChanged -= OnPtzCurrentCoordinatesChanged;
            }

            if (PtzPresenter != null)
            {
                PtzPresenter.PtzMovingChanged += OnPtzMovingChanged;
                PtzPresenter.CurrentCoordinatesChanged += OnPtzCurrentCoordinatesChanged;
            }
        }

        private void OnPtzMovingChanged(object sender, EventArgs<bool> e)
        {
            if (e.Data)
            {
                m_movingResetEvent.Set();
            }
            else
            {
                m_stoppedResetEvent.Set();
            }
        }

        private void OnPtzCurrentCoordinatesChanged(object sender, EventArgs<Media3D.Point3D> e)
        {
            // Runs on the presenter event thread and adds to the same list that is cleared and
            // read by the calculation flow.
            m_cumulatedCoordinates.Add(e.Data);

            if (m_lastCoordinateFetchedTime != null && m_lastCoordinateFetched != null)
            {
                //Retrieve timestamp

                var timeElapsed = DateTime.Now - m_lastCoordinateFetchedTime.Value;

                // Measured speed is the distance in PTZ units between the last two positions
                // divided by the time elapsed.
                var speed = Math.Sqrt(Math.Pow(m_lastCoordinateFetched.Value.X - e.Data.X, 2) + Math.Pow(m_lastCoordinateFetched.Value.Y - e.Data.Y, 2) + Math.Pow(m_lastCoordinateFetched.Value.Z - e.Data.Z, 2)) / timeElapsed.TotalSeconds;
                var targetSpeed = Math.Sqrt(Math.Pow(m_ptzSpeed.X, 2) + Math.Pow(m_ptzSpeed.Y, 2) + Math.Pow(m_ptzSpeed.Z, 2));

                //Clamps speed to suboptimal levels only
                if (Math.Abs(speed) < 15 && speed > 0 && targetSpeed > 0)
                {
                    var newSpeed = new Media3D.Point3D((int)(m_ptzSpeed.X / speed * 15), (int)(m_ptzSpeed.Y / speed * 15), (int)(m_ptzSpeed.Z / speed * 15));
                    newSpeed = new Media3D.Point3D(newSpeed.X < 0 ? Math.Max(newSpeed.X, -100) : Math.Min(newSpeed.X, 100), newSpeed.Y < 0 ? Math.Max(newSpeed.Y, -100) : Math.Min(newSpeed.Y, 100), newSpeed.Z < 0 ? Math.Max(newSpeed.Z, -100) : Math.Min(newSpeed.Z, 100));

                    // SetPtzSpeed clears the last sample, so the next event only refreshes it; the
                    // speed is compared again only after that.
                    SetPtzSpeed((int)newSpeed.X, (int)newSpeed.Y, (int)newSpeed.Z);
                }

            }

            m_lastCoordinateFetched = e.Data;
            m_lastCoordinateFetchedTime = DateTime.Now;
        }

        #endregion

        /// <summary>
        /// Represents a tuple of an axis and its perpendicular axis, for the purpose of graphing and interpreting PTZ position coordinates.
        /// </summary>
        public class BoundaryElementSample
        {
            /// <summary>
            /// The doamin of the graph.
            /// </summary>
            public double Primary { get; private set; }

            /// <summary>
            /// The co-domain of the graph.
            /// </summary>
            public double Secondary { get; private set; }

            /// <summary>
            /// Constructs a new <see cref="BoundaryElementSample"/> from a 3D PTZ coordinate using a primary axis reference.
            /// </summary>
            /// <param name="coordinate">The PTZ coordinate to convert.</param>
            /// <param name="primaryAxis">The axis to use as the domain of the graph.
            /// The other axis will be deemed the co-domain.</param>
            public BoundaryElementSample(Media3D.Point3D coordinate, Axis primaryAxis)
            {
                // Pan uses X as primary and Y as secondary; any other axis, including Zoom, uses Y
                // as primary and X as secondary.
                if (primaryAxis == Axis.Pan)
                {
                    Primary = coordinate.X;
                    Secondary = coordinate.Y;
                }
                else
                {
                    Primary = coordinate.Y;
                    Secondary = coordinate.X;
                }
            }
        }

        /// <summary>
        /// Represents a PTZ axis when evaluating samples.
        /// </summary>
        public enum Axis
        {
            /// <summary>
            /// Pan axis
            /// </summary>
            Pan,
            
            /// <summary>
            /// Tilt axis
            /// </summary>
            Tilt,

            /// <summary>
            /// Zoom axis
            /// </summary>
            Zoom
        }
    }
}
