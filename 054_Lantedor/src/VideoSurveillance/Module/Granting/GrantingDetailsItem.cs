/*
 * Holds the state of one permission-granting operation for a single entity in WPF dependency
 * properties, so a view can bind to its progress, result, times and error. The constructor passes
 * the datastore proxy and the parameters' entity guid to the EntityItem base. It then copies that
 * guid and the granting range's start and end into CameraGuid, StartTime and EndTime. The other
 * properties keep their registered defaults (false, 0, empty string, null, the result enum's zero
 * value) until a caller sets them through the public setters, since nothing in this class changes
 * them after construction.
 */
namespace Lantedor.VideoSurveillance.Module.Granting
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Media.Sharing.PermissionGranting;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.VideoSurveillance.BusinessObjects;
    using System;
    using System.Windows;

    public sealed class GrantingDetailsItem : EntityItem
    {
        /// <summary>
        /// DependencyProperty.Register throws if the same name is registered twice for this owner
        /// type, so each name here must stay unique within the class; the MinValue default holds
        /// only until the constructor sets the range.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(GrantingDetailsItem), new PropertyMetadata(DateTime.MinValue));
        public static readonly DependencyProperty ErrorDetailsProperty = DependencyProperty.Register("ErrorDetails", typeof(string), typeof(GrantingDetailsItem), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ExceptionProperty = DependencyProperty.Register("Exception", typeof(Exception), typeof(GrantingDetailsItem), new PropertyMetadata(null));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(GrantingDetailsItem), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCompletedProperty = DependencyProperty.Register("IsCompleted", typeof(bool), typeof(GrantingDetailsItem), new PropertyMetadata(false));
        /// <summary>
        /// The default is cast to double because WPF checks that the metadata default matches the
        /// property type exactly; a plain int 0 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(GrantingDetailsItem), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(Media.Sharing.ShareOperationResultCode), typeof(GrantingDetailsItem), new PropertyMetadata(default(Media.Sharing.ShareOperationResultCode)));
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(DateTime), typeof(GrantingDetailsItem), new PropertyMetadata(DateTime.MinValue));

        /// <summary>
        /// Holds the same guid that the constructor passes to the base as the entity id; it is set
        /// once and is read-only to callers.
        /// </summary>
        public Guid CameraGuid { get; private set; }

        public DateTime EndTime
        {
            get { return (DateTime)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public string ErrorDetails
        {
            get { return (string)GetValue(ErrorDetailsProperty); }
            set { SetValue(ErrorDetailsProperty, value); }
        }

        public Exception Exception
        {
            get { return (Exception)GetValue(ExceptionProperty); }
            set { SetValue(ExceptionProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public bool IsCompleted
        {
            get { return (bool)GetValue(IsCompletedProperty); }
            set { SetValue(IsCompletedProperty, value); }
        }

        /// <summary>
        /// Keeps the caller's parameters object as given, so code reading it later sees the full
        /// request, not only the copied range.
        /// </summary>
        public IPermissionGrantingParameters Parameters { get; private set; }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public Media.Sharing.ShareOperationResultCode Result
        {
            get { return (Media.Sharing.ShareOperationResultCode)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public DateTime StartTime
        {
            get { return (DateTime)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        /// <summary>
        /// The parameters argument is dereferenced in the base call before the body runs, so a null
        /// argument throws before any property is set.
        /// </summary>
        public GrantingDetailsItem(IPermissionGrantingParameters parameters, IDatastoreProxy proxy)
            : base(proxy, parameters.EntityGuid)
        {
            Parameters = parameters;
            CameraGuid = parameters.EntityGuid;
            // DateTime is a value type, so these are snapshots: later changes to the parameters'
            // range do not reach StartTime or EndTime.
            StartTime = parameters.GrantingRange.StartTime;
            EndTime = parameters.GrantingRange.EndTime;
        }
    }
}
