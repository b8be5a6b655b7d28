/*
 * Process-wide PTZ settings exposed as a single dependency object whose speed value defaults to
 * 50.
 */
using System.Windows;

namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    public class Settings : DependencyObject
    {
        public static Settings Instance
        {
            get { return s_instance; }
        }

        public static readonly DependencyProperty PtzSpeedProperty = DependencyProperty.Register(
            "PtzSpeed", typeof(int), typeof(Settings), new PropertyMetadata(50));

        public int PtzSpeed
        {
            get { return (int)GetValue(PtzSpeedProperty); }
            set { SetValue(PtzSpeedProperty, value); }
        }

        /// <summary>
        /// Declared after PtzSpeedProperty because static initializers run in textual order, so the
        /// property is registered before this instance is built.
        /// </summary>
        private static readonly Settings s_instance = new Settings();

        private Settings()
        {

        }
    }
}
