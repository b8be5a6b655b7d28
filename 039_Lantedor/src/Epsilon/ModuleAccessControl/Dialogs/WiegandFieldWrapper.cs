using System.Globalization;
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.ClassMembers;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Implements a wrapper over a Wiegand field.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WiegandFieldWrapper : FormatFieldWrapper
    {
        /// <summary>
        /// Resolved once per process, so both the property default and every reset in
        /// UpdateToolTipRange show the text of the language active when the type is first used.
        /// </summary>
        private static readonly string SpecifyValidMaskString = TLanguage.GetString(Tags.SpecifyValidMask);
        #region Dependency Properties
        /// <summary>
        /// Identifies the <see cref="Mask"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register(
            "Mask",
            typeof(string),
            typeof(WiegandFieldWrapper),
            new PropertyMetadata(
                string.Empty,
                OnPropertyMaskChanged
            )
        );

        /// <summary>
        /// Identifies the <see cref="ToolTipRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipRangeProperty =
            DependencyProperty.Register(
            "ToolTipRange",
            typeof(string),
            typeof(WiegandFieldWrapper),
            new PropertyMetadata(SpecifyValidMaskString));
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets/Sets the mask to use when extracting the value.
        /// </summary>
        public string Mask { get { return (string)GetValue(MaskProperty); } set { SetValue(MaskProperty, value); } }

        /// <summary>
        /// Gets or sets the tool tip showing the range of valid values with regards to the field mask.
        /// </summary>
        public string ToolTipRange { get { return (string)GetValue(ToolTipRangeProperty); } set { SetValue(ToolTipRangeProperty, value); } }

        /// <summary>
        /// Format needed to bind the label to Xaml much easier
        /// </summary>
        public string FieldLabel { get { return "Value " + "(" + ValueRepresentation + ")"; } }
        #endregion

        #region CTor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public WiegandFieldWrapper()
        {
            // Gives the wrapper its own empty definition so AcceptChanges has a
            // WiegandFieldDefinition to cast and write the mask into.
            Definition = new WiegandFieldDefinition();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="wiegandField">The Wiegand field definition from which to copy information.</param>
        public WiegandFieldWrapper(WiegandFieldDefinition wiegandField)
            : base(wiegandField)
        {
            // Setting the mask here raises OnPropertyMaskChanged, so the range hint is computed as
            // soon as the wrapper is built from a definition.
            Mask = wiegandField.Mask;
        }
        #endregion

        #region OnPropertyChanged Callbacks
        /// <summary>
        /// Dependency property callbacks are static; this forwards to the instance so the range
        /// hint follows every mask change, including bindings and Clone.
        /// </summary>
        private static void OnPropertyMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WiegandFieldWrapper wiegandField = d as WiegandFieldWrapper;
            if (wiegandField != null)
            {
                wiegandField.OnPropertyMaskChanged();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>The duplicated object.</returns>
        public override object Clone()
        {
            // Built with the default constructor, so the clone owns a fresh definition rather than
            // sharing this one; the base fields are copied before the mask.
            WiegandFieldWrapper clone = new WiegandFieldWrapper();
            CopyBaseInformation(clone);
            clone.Mask = Mask;
            return clone;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Accepts the modifications.
        /// </summary>
        public override void AcceptChanges()
        {
            // The mask is written back only on accept; until then edits live only in the
            // dependency property.
            base.AcceptChanges();
            ((WiegandFieldDefinition)Definition).Mask = Mask;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Occurs after <see cref="FormatFieldWrapper.ValueRepresentation"/> property value has changed.
        /// </summary>
        protected override void OnValueRepresentationChanged()
        {
            // The valid range depends on both the representation and the mask length, so either
            // change recomputes it.
            base.OnValueRepresentationChanged();
            UpdateToolTipRange();
        }
        #endregion

        #region Private Methods
        private void OnPropertyMaskChanged()
        {
            UpdateToolTipRange();
        }

        /// <summary>
        /// Recomputes the hint shown beside the value field. With a numeric representation and a
        /// 4-bit mask it reads "0 - " followed by the maximum that GetMaximumNumberFromBits returns
        /// for 4 bits; for other representations it shows a notice that values are not limited to
        /// numbers.
        /// </summary>
        private void UpdateToolTipRange()
        {
            try
            {
                // Reset first, so an empty mask or a failure in parsing or computing leaves the
                // "specify a valid mask" prompt instead of a stale range.
                ToolTipRange = SpecifyValidMaskString;
                ExtractionMask mask = new ExtractionMask();
                mask.Parse(Mask);

                // An empty mask has no bit width to derive a range from.
                if (mask.Length == 0)
                {
                    return;
                }

                if (FormatFieldValue.IsNumericalRepresentation(ValueRepresentation))
                {
                    ToolTipRange = string.Format(CultureInfo.CurrentCulture, "{0} - {1}", 0, FormatFieldValue.GetMaximumNumberFromBits(ValueRepresentation, mask.Length));
                }
                else
                {
                    ToolTipRange = TLanguage.GetString(Tags.TheValueIsNotRestrainedToNumbers);
                }
            }
            catch { }
        }
        #endregion
    }
}
