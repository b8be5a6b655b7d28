namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A UserControl that displays a combo box for selection of target SMC's channel(s) (A, B, or both) to host the VertX
    /// unit channel.
    /// </summary>
    public partial class CustomMappingSelectionDlg : UserControl
    {
        /// <summary>Identifies the AllowSelectionForChannel dependency property.</summary>
        public static readonly DependencyProperty AllowSelectionForChannelProperty =
            DependencyProperty.Register("AllowSelectionForChannel", typeof(bool), typeof(CustomMappingSelectionDlg),
            new PropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the CustomMappingSelectionDlg class.
        /// </summary>
        public CustomMappingSelectionDlg()
        {
            // Creates the named combo boxes that both getters read, so it must run before either
            // getter is called.
            InitializeComponent();
        }

        /// <summary>Gets or sets a value indicating whether selection is allowed for the channel under swap.</summary>
        public bool AllowSelectionForChannel
        {
            // The cast cannot fail because the property is registered as bool with a default of
            // false.
            get { return (bool)GetValue(AllowSelectionForChannelProperty); }
            set { SetValue(AllowSelectionForChannelProperty, value); }
        }

        #region Methods (2)

        // Public Methods (2) 

        /// <summary>
        /// Retrieves the selected SMC channel for the VertX channel 'A'
        /// </summary>
        public string GetSMCChannelForA()
        {
            // An empty list means the channel has nothing to choose from. Empty text is returned
            // rather than null, so the two getters can be compared as text alike.
            if (this.SmcChannelForA.Items.Count == 0)
            {
                return string.Empty; // If no items, simple return empty (non selectable Combobox)
            }

            // Once the list holds items, one is expected to be selected. The returned text is
            // whatever ToString gives for that item, so the item type decides the exact wording.
            return this.SmcChannelForA.SelectedItem.ToString();
        }

        /// <summary>
        /// Retrieves the selected SMC channel for the VertX channel 'B'
        /// </summary>
        public string GetSMCChannelForB()
        {
            if (this.SmcChannelForB.Items.Count == 0)
            {
                return string.Empty; // If no items, simple return empty (non selectable Combobox)
            }

            return this.SmcChannelForB.SelectedItem.ToString();
        }
        #endregion Methods
    }
}
