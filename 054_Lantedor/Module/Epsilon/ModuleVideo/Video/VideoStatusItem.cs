// Written from its callers in 054 (the video status display and its XAML): one line of a tile's video status, its
// state (which the display demotes to Previous when a newer line comes, the template's bindings follow it), its text
// and the help its help button shows.
using System.ComponentModel;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public class VideoStatusItem : INotifyPropertyChanged
    {
        private VideoStatusState m_state;

        public VideoStatusItem(VideoStatusState state, string text, string help)
        {
            m_state = state;
            Text = text;
            Help = help;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public VideoStatusState State
        {
            get { return m_state; }
            set
            {
                if (m_state != value)
                {
                    m_state = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
                }
            }
        }

        public string Text { get; }

        public string Help { get; }
    }
}
