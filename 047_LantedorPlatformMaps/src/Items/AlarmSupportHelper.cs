/*
 * Static helpers that link alarm-bearing map items to the workspace. They build alarm tiles from
 * the active alarm list and show them either on the main display or beside a map item. They also
 * check whether the current user is an alarm recipient and offer a trigger button for alarms that
 * aren't active. That button is held in one static field shared by all map items. Each time it is
 * shown, its DataContext is replaced with the proxy, view and alarm of the latest click, and the
 * click handler reads those values back from the DataContext.
 */
using System;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using System.Linq;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Alarms;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Items
{
    public static class AlarmSupportHelper
    {
        /// <summary>
        /// Null until a user with the trigger privilege selects an inactive or triggered alarm item
        /// while the feature is available; set back to null whenever that privilege check fails.
        /// </summary>
        private static FrameworkElement m_popupContent;

        /// <summary>
        /// Helper to display an active alarm on the main page.
        /// </summary>
        /// <param name="workspace">Workspace containing the page service.</param>
        /// <param name="alarmId">Active alarm GUID we want to see on the main page.</param>
        /// <returns>True if the alarm was displayed, else false.</returns>
        internal static bool DisplayActiveAlarm(IWorkspace workspace, Guid alarmId)
        {
            // Any empty step ends in false: no tile builder, no alarm service, no matching active
            // alarm, no tile or no page service.
            var tileContentBuilder = workspace.Services.Get<ITileContentBuilderService>();

            if (tileContentBuilder != null)
            {
                AlarmItem alarm = workspace.Services.Get<IAlarmService>()?.ActiveAlarms.FirstOrDefault(a => a.UniqueId == alarmId);

                if (alarm != null)
                {
                    var tile = tileContentBuilder.Build(alarm.ToFields(), ContentTypes.Alarm);
                    if (tile != null)
                    {
                        var pageService = workspace.Services.Get<IPageService>();

                        if (pageService != null)
                        {
                            pageService.DisplayContent(tile, displayOnMainDisplay: true, displayBorder: false);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This method determines if the current user is a recipient of this alarm
        /// </summary>
        /// <param name="workspace">Workspace containing the datastore proxy.</param>
        /// <param name="alarmId">Alarm GUID to check.</param>
        /// <returns>True if the current user or one of its parents is a recipient, else false.</returns>
        internal static bool IsRecipient(IWorkspace workspace, Guid alarmId)
        {
            if (workspace == null || workspace.Proxy == null)
            {
                return false;
            }

            bool isRecipient = false;
            var boAlarm = workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmId);

            var boUser = workspace.Proxy.EntityManager.GetEntity<IBOUser>(workspace.Proxy.CurrentUserGuid);
            if(boAlarm != null && boUser != null)
            {
                // The alarm counts when any recipient entry names the current user or one of that
                // user's parents; a missing alarm or user gives false.
                isRecipient = boAlarm.Recipients.Find(x => x.User == boUser.EntityGuid || x.User == boUser.Parents.Find(y => y == x.User)) != null;
            }

            return isRecipient;
        }

        public static bool HandleAlarmSingleClick(MapItem view, IWorkspace workspace, Guid alarmId, AlarmState alarmState)
        {
            // The work is queued at SystemIdle priority and true is returned at once, before
            // anything is shown. The result therefore says nothing about whether a tile or popup
            // appeared.
            view.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // For an active alarm, selecting the item shows its tile and deselecting hides
                    // it. Otherwise selection shows the trigger-button popup and deselection hides
                    // the notification.
                    if (alarmState.IsActive())
                    {
                        if (view.IsSelected)
                        {
                            var alarm = GetTileAlarmContent(workspace, alarmId);
                            if (alarm != null)
                            {
                                view.MapHost.DisplayTile(view, alarm, true);
                            }
                        }
                        else
                        {
                            view.MapHost.HideTile(view, false);
                        }
                    }
                    else
                    {
                        if (view.IsSelected)
                        {
                            BuildPopupContentIfNotExist(view, alarmId, workspace, alarmState);
                            if (m_popupContent != null)
                            {
                                view.MapHost?.DisplayContent(view, m_popupContent, false);
                            }
                        }
                        else
                        {
                            view.MapHost.HideNotification(view);
                        }
                    }
                })
                , System.Windows.Threading.DispatcherPriority.SystemIdle);
            return true;
        }

        /// <summary>
        /// Same lookup as DisplayActiveAlarm, but the tile is returned instead of shown; null when
        /// any step finds nothing.
        /// </summary>
        public static ITileContentGroup GetTileAlarmContent(IWorkspace workspace, Guid alarmId)
        {
            var tileContentBuilder = workspace.Services.Get<ITileContentBuilderService>();

            if (tileContentBuilder != null)
            {
                AlarmItem alarmItem = workspace.Services.Get<IAlarmService>()?.ActiveAlarms.FirstOrDefault(a => a.UniqueId == alarmId);
                if (alarmItem != null)
                {
                    return tileContentBuilder.Build(alarmItem.ToFields(), ContentTypes.Alarm);
                }
            }

            return null;
        }

        private static void BuildPopupContentIfNotExist(MapItem view, Guid alarm, IWorkspace workspace, AlarmState state)
        {
            // Without the TriggerAlarm privilege on this alarm, the cached button is unhooked and
            // dropped. No popup is shown, and a later call with the privilege builds a new button.
            if (!workspace.Privileges.HasPrivilege(alarm, Privilege.TriggerAlarm))
            {
                var popupButton = m_popupContent as Button;
                if (popupButton != null)
                {
                    popupButton.Click -= OnTriggerAlarm;
                }
                m_popupContent = null;
                return;
            }

            // The button is built once and then reused, so the state only matters at build time.
            if (m_popupContent == null)
            {
                if (state == AlarmState.Inactive || state == AlarmState.Triggered)
                {
                    if (FeatureAvailabilityManager.Instance.IsAvailable("39889E92-6622-44E2-B08D-3D7C3FC50D03"))
                    {
                        var btn = new Button
                        {
                            Content = new Image() { Source = ImageProvider.GetImageSource((Images.MediumImage)20) },
                            ToolTip = TLanguage.GetString(362),
                            Style = Application.Current.FindResource("FlatButton") as Style
                        };

                        btn.Click += OnTriggerAlarm;
                        m_popupContent = btn;
                    }
                }
            }

            // Rebinding the shared button to the latest view and alarm lets one button serve every
            // item.
            if (m_popupContent != null)
            {
                m_popupContent.DataContext = new TriggerPopupData(workspace.Proxy, view, alarm);
            }
        }

        /// <summary>
        /// Reads the target back from the button's DataContext and hides the popup. It triggers
        /// only if an alarm manager exists and the alarm entity can still be loaded.
        /// </summary>
        private static void OnTriggerAlarm(object sender, EventArgs e)
        {
            var data = (sender as Button)?.DataContext as TriggerPopupData;
            if (data != null)
            {
                data.View.HideNotification();
                if (data.Proxy?.AlarmManager != null && data.Proxy.EntityManager.GetEntity<IBOEntity>(data.Alarm) != null)
                {
                    // Starts at zero and is passed by reference to BeginTriggerAlarm; its value
                    // afterwards is not used.
                    int triggerRecipient = 0;
                    data.Proxy.AlarmManager.BeginTriggerAlarm(data.Alarm, ref triggerRecipient);
                }
            }
        }

        /// <summary>
        /// An immutable bundle set as the shared button's DataContext, so OnTriggerAlarm knows
        /// which proxy, item and alarm a click is for.
        /// </summary>
        internal class TriggerPopupData
        {
            public Guid Alarm { get; }

            public MapItem View { get; }

            public IDatastoreProxy Proxy { get; }

            public TriggerPopupData(IDatastoreProxy proxy, MapItem view, Guid alarm)
            {
                Proxy = proxy;
                Alarm = alarm;
                View = view;
            }
        }
    }
}
