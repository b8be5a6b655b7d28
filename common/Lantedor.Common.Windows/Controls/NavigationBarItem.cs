// Written from its callers in 049 (ConfigurationPage and its ConfigToolNavigationBarItem).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    /// <summary>An item of a navigation bar: a header, an image, and the content the item stands for.</summary>
    public class NavigationBarItem : HeaderedContentControl
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(NavigationBarItem), new PropertyMetadata(null));

        /// <summary>Gets or sets the image shown beside the header.</summary>
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
