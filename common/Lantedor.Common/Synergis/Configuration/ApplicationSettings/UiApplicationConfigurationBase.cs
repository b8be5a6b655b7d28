// Written from its callers in 048 (TileLayout) and 054: the configuration of an application with a user interface.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    /// <summary>The configuration of a client application: its tile settings.</summary>
    public class UiApplicationConfigurationBase : ApplicationConfigurationBase
    {
        public UiApplicationConfigurationBase()
        {
            Tiles = new TilesConfiguration();
            Maps = new Lantedor.Synergis.Configuration.Sections.MapsSection();
        }

        public TilesConfiguration Tiles { get; private set; }

        /// <summary>The map settings (047).</summary>
        public Lantedor.Synergis.Configuration.Sections.MapsSection Maps { get; private set; }

        /// <summary>The thumbnail settings (054's thumbnail service).</summary>
        public ThumbnailsConfiguration Thumbnails { get; private set; } = new ThumbnailsConfiguration();

        /// <summary>How the application presents itself (054's camera widget reads whether it seeks by itself).</summary>
        public Lantedor.Synergis.Configuration.Sections.PresentationSection Presentation { get; private set; } = new Lantedor.Synergis.Configuration.Sections.PresentationSection();

        /// <summary>The PTZ settings (054's CCTV keyboard).</summary>
        public PtzConfiguration Ptz { get; private set; } = new PtzConfiguration();
    }
}
