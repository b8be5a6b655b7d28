using System.Windows;
using System.Windows.Input;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// Holds a keyboard shortcut.
    /// </summary>
    public sealed class KeyboardShortcutItem : DependencyObject
    {
        #region Properties

        /// <summary>
        /// Modifier key dependency property.
        /// </summary>
        public static readonly DependencyProperty ModifierKeysProperty = DependencyProperty.Register(nameof(ModifierKeys),
            typeof(ModifierKeys), typeof(KeyboardShortcutItem), new PropertyMetadata(ModifierKeys.None));

        /// <summary>
        /// Gets or sets the modifier key for the shortcut.
        /// </summary>
        public ModifierKeys ModifierKeys
        {
            // The CLR wrapper only forwards to the dependency property. Bindings, styles and XAML
            // call SetValue directly, so logic added to these accessors would be bypassed.
            get { return (ModifierKeys)GetValue(ModifierKeysProperty); }
            set { SetValue(ModifierKeysProperty, value); }
        }

        /// <summary>
        /// Name dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(nameof(Name),
            typeof(string), typeof(KeyboardShortcutItem), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the name of the shortcut.
        /// </summary>
        public string Name
        {
            // If never set, this returns string.Empty rather than null, which is the registered
            // default.
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Key dependency property.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(nameof(Key),
            typeof(Key), typeof(KeyboardShortcutItem), new PropertyMetadata(Key.None));

        /// <summary>
        /// Gets or sets the key of the shortcut.
        /// </summary>
        public Key Key
        {
            get { return (Key)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardShortcutItem"/> class.
        /// </summary>
        /// <param name="name">The name of the shortcut.</param>
        /// <param name="key">The key of the shortcut.</param>
        /// <param name="modifierKey">The modifier key of the shortcut.</param>
        public KeyboardShortcutItem(string name, Key key, ModifierKeys modifierKey)
        {
            // The constructor assigns through the wrappers, so these become local values that
            // override the registered defaults of Key.None and ModifierKeys.None. As a
            // DependencyObject, the instance belongs to the thread that creates it.
            Name = name;
            Key = key;
            ModifierKeys = modifierKey;
        }

        #endregion
    }
}
