/*
 * Edits a PostponeIntrusionAreaArming action through WPF dependency properties. UpdateAction
 * copies the action's values into the properties, and each property's change callback writes the
 * value back into m_action and calls OnModified. SelectedEntity and the entity browser's selection
 * are kept in step in both directions. Initialize or UpdateAction has to run before any property
 * is set, because every change callback writes into m_action.
 */
using System;
using System.Windows;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Routables.Actions;
using Action = Lantedor.Synergis.Routables.Actions.Action;
namespace Lantedor.IntrusionDetection.Module.Controls.Actions;

/// <summary>
/// Interaction logic for ActionPostponeIntrusionAreaArmingCtl.xaml
/// </summary>
[ActionControl(ActionType.PostponeIntrusionAreaArming, ActionUsage.Shortcut)]
public partial class ActionPostponeIntrusionAreaArmingCtl : ActionConfigCtlBase
{
    /// <summary>
    /// Defaults to true; the static callback forwards changes to OnIsMasterArmChanged on the owning
    /// instance.
    /// </summary>
    public static readonly DependencyProperty IsMasterArmProperty = DependencyProperty.Register("IsMasterArm", typeof(bool), typeof(ActionPostponeIntrusionAreaArmingCtl), new PropertyMetadata(true, OnPropertyIsMasterArmedChanged));

    public static readonly DependencyProperty SelectedEntityProperty = DependencyProperty.Register("SelectedEntity", typeof(Guid), typeof(ActionPostponeIntrusionAreaArmingCtl), new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged));

    /// <summary>
    /// Holds the arming delay as whole seconds, starting at 10. A registered default does not raise
    /// the change callback, so m_action is untouched until a value is actually set.
    /// </summary>
    private static readonly DependencyProperty InternalArmingDelayProperty = DependencyProperty.Register("InternalArmingDelay", typeof(int), typeof(ActionPostponeIntrusionAreaArmingCtl), new PropertyMetadata(10, OnPropertyInternalArmingDelayChanged));

    /// <summary>
    /// Holds the postpone delay as whole minutes, starting at 15.
    /// </summary>
    private static readonly DependencyProperty InternalPostponeDelayProperty = DependencyProperty.Register("InternalPostponeDelay", typeof(int), typeof(ActionPostponeIntrusionAreaArmingCtl), new PropertyMetadata(15, OnPropertyInternalPostponeDelayChanged));

    private PostponeIntrusionAreaArming m_action;

    public TimeSpan ArmingDelay
    {
        get
        {
            return TimeSpan.FromSeconds(InternalArmingDelay);
        }
        set
        {
            // The int cast truncates, so a 90.7-second TimeSpan is stored as 90 and the action
            // later receives 90 seconds.
            InternalArmingDelay = (int)value.TotalSeconds;
        }
    }

    public bool IsMasterArm
    {
        get
        {
            return (bool)GetValue(IsMasterArmProperty);
        }
        set
        {
            SetValue(IsMasterArmProperty, value);
        }
    }

    public override bool IsStateValid
    {
        get
        {
            // The state is valid with a chosen area, or with the empty Guid when the usage
            // supports a wildcard.
            return SelectedEntity != Guid.Empty || base.SupportsWildcard;
        }
    }

    public TimeSpan PostponeDelay
    {
        get
        {
            return TimeSpan.FromMinutes(InternalPostponeDelay);
        }
        set
        {
            // Truncates to whole minutes: 1.5 minutes becomes 1, which is what m_action then
            // receives.
            InternalPostponeDelay = (int)value.TotalMinutes;
        }
    }

    public Guid SelectedEntity
    {
        get
        {
            return (Guid)GetValue(SelectedEntityProperty);
        }
        set
        {
            SetValue(SelectedEntityProperty, value);
        }
    }

    private int InternalArmingDelay
    {
        get
        {
            return (int)GetValue(InternalArmingDelayProperty);
        }
        set
        {
            SetValue(InternalArmingDelayProperty, value);
        }
    }

    private int InternalPostponeDelay
    {
        get
        {
            return (int)GetValue(InternalPostponeDelayProperty);
        }
        set
        {
            SetValue(InternalPostponeDelayProperty, value);
        }
    }

    /// <summary>
    /// Initializes a new instance of the ActionPostponeIntrusionAreaArmingCtl class.
    /// </summary>
    public ActionPostponeIntrusionAreaArmingCtl()
    {
        InitializeComponent();
    }

    public override void Dispose()
    {
        // The handler is detached before disposal, and the field is nulled so a second Dispose
        // skips this block.
        if (m_entityBrowser != null)
        {
            UnsubscribeEntityBrowser();
            m_entityBrowser.Dispose();
            m_entityBrowser = null;
        }
        base.Dispose();
    }

    private static void OnPropertyInternalArmingDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ActionPostponeIntrusionAreaArmingCtl actionConfigCtlBase)
        {
            actionConfigCtlBase.OnInternalArmingDelayChanged();
        }
    }

    private static void OnPropertyInternalPostponeDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ActionPostponeIntrusionAreaArmingCtl actionConfigCtlBase)
        {
            actionConfigCtlBase.OnInternalPostponeDelayChanged();
        }
    }

    private static void OnPropertyIsMasterArmedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ActionPostponeIntrusionAreaArmingCtl actionConfigCtlBase)
        {
            actionConfigCtlBase.OnIsMasterArmChanged();
        }
    }

    private static void OnPropertySelectedEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ActionPostponeIntrusionAreaArmingCtl actionConfigCtlBase)
        {
            actionConfigCtlBase.OnSelectedEntityChanged();
        }
    }

    private void OnBrowserSelectionChanged(object sender, EventArgs e)
    {
        // The comparison stops the round trip: setting SelectedEntity runs
        // OnSelectedEntityChanged, which then finds the browser already matching and does not call
        // SelectEntity again.
        if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
        {
            SelectedEntity = m_entityBrowser.SelectedEntity;
        }
    }

    private void OnInternalArmingDelayChanged()
    {
        m_action.ArmingDelay = ArmingDelay;
        OnModified();
    }

    private void OnInternalPostponeDelayChanged()
    {
        m_action.PostponeDelay = PostponeDelay;
        OnModified();
    }

    private void OnIsMasterArmChanged()
    {
        m_action.IsMasterArm = IsMasterArm;
        OnModified();
    }

    private void OnSelectedEntityChanged()
    {
        // Pushes the selection to the browser only when it differs, which mirrors the check in
        // OnBrowserSelectionChanged and prevents a feedback loop.
        if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
        {
            m_entityBrowser.SelectEntity(SelectedEntity);
        }
        // The recipient is written even when no browser exists.
        m_action.Recipient = SelectedEntity;
        OnModified();
    }

    public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Action action, ActionUsage actionUsage)
    {
        // The base call comes first because the browser setup reads Workspace and
        // SupportsWildcard. The browser is prepared before UpdateAction, so the loaded recipient
        // can be selected in it.
        base.Initialize(workspace, action, actionUsage);
        InitializeEntityBrowser();
        UpdateAction(action);
    }

    public override void UpdateAction(Action action)
    {
        base.UpdateAction(action);
        // The cast throws if a different action type is passed. m_action is assigned before the
        // properties are set because their callbacks write into it.
        m_action = (PostponeIntrusionAreaArming)action;
        // A setter fires its callback only when the value differs from the current one, which
        // writes the same value back to m_action and marks the control modified.
        SelectedEntity = m_action.Recipient;
        IsMasterArm = m_action.IsMasterArm;
        PostponeDelay = m_action.PostponeDelay;
        ArmingDelay = m_action.ArmingDelay;
    }

    private void InitializeEntityBrowser()
    {
        m_entityBrowser.Initialize(base.Workspace);
        // With wildcard support, the browser accepts an empty selection and shows a localized
        // message for it.
        if (base.SupportsWildcard)
        {
            m_entityBrowser.IsEmptyGuidAllowed = true;
            m_entityBrowser.EmptySelectionMessage = TLanguage.GetString(345);
        }
        // Both lists are cleared before intrusion areas are added, so only that type is shown and
        // selectable, even if this method runs again.
        m_entityBrowser.EntityTypes.Clear();
        m_entityBrowser.ViewType = typeof(EntityBrowserHierarchicalView);
        m_entityBrowser.EntityTypes.Add(EntityType.IntrusionArea);
        m_entityBrowser.ClearFilter();
        m_entityBrowser.SelectableEntityTypes.Clear();
        m_entityBrowser.SelectableEntityTypes.Add(EntityType.IntrusionArea);
        m_entityBrowser.AllowSynchronizedEntities = true;
        m_entityBrowser.Refresh();
        // The handler is attached last, so selection changes made while the browser is being
        // configured and refreshed do not reach it.
        SubscribeEntityBrowser();
    }

    private void SubscribeEntityBrowser()
    {
        if (m_entityBrowser != null)
        {
            m_entityBrowser.SelectionChanged += OnBrowserSelectionChanged;
        }
    }

    private void UnsubscribeEntityBrowser()
    {
        if (m_entityBrowser != null)
        {
            m_entityBrowser.SelectionChanged -= OnBrowserSelectionChanged;
        }
    }
}
