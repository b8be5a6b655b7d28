// Written from its callers in 054 (the Config Tool tabs' presenters create their views as this).
namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>The view of a Config Tool tab; it is given the presenter that created it.</summary>
    public interface IConfigurationSubPageView
    {
        void SetPresenter(ConfigurationSubPagePresenter presenter);

        /// <summary>False greys the whole view out (039's unit synchronization tab for a federated unit).</summary>
        bool IsEnabled { get; set; }
    }
}
