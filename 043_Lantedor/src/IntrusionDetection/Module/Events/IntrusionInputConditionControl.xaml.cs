/*
 * Lets the user pick one intrusion input as the condition of an event trigger and stores that
 * choice as a small XML element. Initialize sets up the combo browser to offer only
 * intrusion-input devices, fills it with the inputs of the current source entity, and reloads any
 * saved trigger XML. When the source entity changes, the allowed inputs are recomputed and a
 * selection that no longer fits is cleared. Each change to Input rebuilds the trigger XML and
 * reports the control as modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleIntrusionDetection.EntityBrowser.Providers;
using Lantedor.Platform.Interfaces.Events;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.IntrusionDetection.Module.Events
{
    /// <summary>
    ///         Intrusion input condition control.
    /// </summary>
    [ConditionalTriggerControl(EventType.ItemStatusBypassed)]
    [ConditionalTriggerControl(EventType.IntrusionInputNormal)]
    [ConditionalTriggerControl(EventType.IntrusionInputRestored)]
    [ConditionalTriggerControl(EventType.IntrusionInputViolated)]
    [ConditionalTriggerControl(EventType.IntrusionInputAlarm)]
    [ConditionalTriggerControl(EventType.IntrusionInputProblem)]
    [ConditionalTriggerControl(EventType.IntrusionInputTrouble)]
    public partial class IntrusionInputConditionControl
    {
        #region Dependency Properties
        /// <summary>
        /// Every change to this value goes through OnInputPropertyChanged. The default Guid.Empty
        /// means no input is chosen.
        /// </summary>
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register(
            "Input",
            typeof(Guid),
            typeof(IntrusionInputConditionControl),
            new PropertyMetadata(default(Guid), OnInputPropertyChanged));
        #endregion

        /// <summary>
        /// Id of the entity whose inputs are offered. GetInputOptions reads it, and only
        /// OnSourceEntityChanged sets it.
        /// </summary>
        private Guid _sourceEntity;

        /// <summary>
        /// Gets the selected input to trigger.
        /// </summary>
        public Guid Input
        {
            get { return (Guid)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <inheritdoc />
        public override bool IsStateValid
        {
            // The condition is valid only once a non-empty input has been chosen.
            get { return Input != Guid.Empty; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntrusionInputConditionControl"/> class.
        /// </summary>
        public IntrusionInputConditionControl()
        {
            InitializeComponent();
        }


        private static void OnInputPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntrusionInputConditionControl control = d as IntrusionInputConditionControl;
            if (control != null)
            {
                control.OnInputChanged();
            }
        }

        /// <summary>
        /// Called when the source entity changes.
        /// </summary>
        /// <param name="sourceEntity">New source entity.</param>
        public override void OnSourceEntityChanged(Guid sourceEntity)
        {
            _sourceEntity = sourceEntity;

            // Reset input if not valid for new source entity.
            var inputs = GetInputOptions().ToList();
            // Setting Input here fires OnInputChanged, so the trigger XML is rewritten before the
            // browser list is refreshed. Because SetBrowserEntities reads Input afterwards, the
            // cleared value is not reselected.
            if (!inputs.Contains(Input))
            {
                Input = Guid.Empty;
            }

            SetBrowserEntities(inputs);
        }

        private void OnInputChanged()
        {
            // Rebuilds the XML from Input, so the stored trigger always follows the latest
            // selection.
            XmlConditionalTrigger = BuildTrigger().ToString();
            OnModified();
        }

        public override void Initialize(IWorkspace workspace, string xmlConditionalTrigger)
        {
            base.Initialize(workspace, xmlConditionalTrigger);
            
            InitializeComboBrowser(workspace);
            // Fills the browser before LoadTrigger runs, so the list already exists when a saved
            // input is assigned.
            SetBrowserEntities();

            if (!string.IsNullOrEmpty(xmlConditionalTrigger))
            {
                // Malformed XML is ignored, and Input keeps its current value.
                try
                {
                    XElement elem = XElement.Parse(xmlConditionalTrigger);
                    LoadTrigger(elem);
                }
                catch (Exception)
                {
                }
            }
        }

        private XElement BuildTrigger()
        {
            // The shape written here must match what LoadTrigger reads: an element named Input
            // whose text is the GUID.
            return new XElement("Input", Input);
        }

        private IEnumerable<Guid> GetInputOptions()
        {
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(_sourceEntity);
            if (entity == null)
            {
                return Enumerable.Empty<Guid>();
            }

            // A unit lists all of its devices, so they are filtered down to intrusion inputs. An
            // area exposes its inputs directly. Any other entity type yields no options.
            switch (entity.Type)
            {
                case EntityType.IntrusionUnit:
                    return ((IBOIntrusionUnit)entity).Devices.Where(IsIntrusionInput);
                case EntityType.IntrusionArea:
                    return ((IBOIntrusionArea)entity).Inputs;
                default:
                    return Enumerable.Empty<Guid>();
            }
        }

        private void InitializeComboBrowser(IWorkspace workspace)
        {
            // The flat view is the provider type that SetBrowserEntities can restrict to a given
            // list of ids.
            m_comboBrowser.ViewType = typeof(EntityBrowserSpecificEntityFlatView);
            m_comboBrowser.Initialize(workspace);

            m_comboBrowser.SelectableEntityTypes.Clear();
            m_comboBrowser.SelectableEntitySubTypes.Clear();
            ((ICollection<EntityType>)m_comboBrowser.EntityTypes).Clear();

            m_comboBrowser.SelectableEntityTypes.Add(EntityType.Device);
            // Both restrictions limit what can be selected to devices of the intrusion-input
            // subtype.
            m_comboBrowser.SelectableEntitySubTypes.Add((byte)DeviceType.IntrusionInput);
            m_comboBrowser.EntityTypes.Add(EntityType.Device, new [] { (byte)DeviceType.IntrusionInput });

            m_comboBrowser.IsSearchAllowed = false;
        }

        private bool IsIntrusionInput(Guid input)
        {
            var entity = Workspace.Proxy.EntityManager.GetEntity<IBODevice>(input);
            // Ids that resolve to no device, or to another device type, are excluded.
            return entity != null && entity.DeviceType == DeviceType.IntrusionInput;
        }

        private void LoadTrigger(XElement elem)
        {
            Guid top;
            // Both the element name and a parsable GUID are required. Otherwise Input stays
            // unchanged.
            if (elem.Name == "Input" && Guid.TryParse(elem.Value, out top))
            {
                Input = top;
            }
        }

        private void SetBrowserEntities()
        {
            SetBrowserEntities(GetInputOptions().ToList());
        }

        private void SetBrowserEntities(List<Guid> inputs)
        {
            // Captured before the refresh, which may change what the browser shows, so that the
            // same input can be reselected afterwards.
            Guid selected = Input;

            var provider = m_comboBrowser.Provider as EntityBrowserSpecificEntityFlatView;
            // If the provider is not the flat view, the list is not restricted but is still
            // refreshed.
            if (provider != null)
            {
                provider.IncludedEntities = inputs;
            }

            m_comboBrowser.Refresh();

            if (selected != Guid.Empty)
            {
                m_comboBrowser.SelectEntity(selected);
            }
        }
    }
}
