using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Windows.Controls
{
    /// <summary>A window that shows messages while work runs; shown only while there is still work to wait for.</summary>
    public class EmoWaitingDlg : Window
    {
        public static readonly DependencyProperty IsWaitingProperty =
            DependencyProperty.Register("IsWaiting", typeof(bool), typeof(EmoWaitingDlg), new PropertyMetadata(true, OnIsWaitingChanged));

        private readonly ObservableCollection<string> m_messages = new ObservableCollection<string>();

        public EmoWaitingDlg(string message)
        {
            Title = message;
            Content = message;
            SizeToContent = SizeToContent.WidthAndHeight;
            m_messages.Add(message);
        }

        public bool IsWaiting
        {
            get { return (bool)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }

        public ObservableCollection<string> WaitingMessages { get { return m_messages; } }

        /// <summary>Shows the dialog modally unless the work is already over.</summary>
        public bool? ShowDialogIfNeeded()
        {
            return IsWaiting ? ShowDialog() : false;
        }

        private static void OnIsWaitingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dlg = (EmoWaitingDlg)d;
            if (!(bool)e.NewValue && dlg.IsVisible)
                dlg.Close();
        }
    }
}

namespace Lantedor.Windows.Data.Converters
{
    /// <summary>True to Visible and false to Collapsed, or the other way round when Inverted.</summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public bool Inverted { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag = value is bool && (bool)value;
            return flag != Inverted ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible = value is Visibility && (Visibility)value == Visibility.Visible;
            return visible != Inverted;
        }
    }
}

namespace Lantedor.Windows.Data.IconHelper
{
    public static class IconHelper
    {
        /// <summary>The icon associated with the file (the executable's main icon), or none.</summary>
        public static List<Icon> ExtractAllIcons(string fileName)
        {
            var icons = new List<Icon>();
            try
            {
                var icon = Icon.ExtractAssociatedIcon(fileName);
                if (icon != null) icons.Add(icon);
            }
            catch (Exception)
            {
            }
            return icons;
        }
    }
}
