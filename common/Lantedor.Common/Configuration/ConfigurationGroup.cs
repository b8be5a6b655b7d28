using System;

namespace Lantedor.Configuration
{
    /// <summary>A named group of configuration sections; the process tells its readers when the configuration changes.</summary>
    public sealed class ConfigurationGroup
    {
        internal ConfigurationGroup(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public event EventHandler Changed;

        /// <summary>Called when the configuration file has been read again.</summary>
        public void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Tells the group's readers that its file may have changed, so they read it again.</summary>
        public void Refresh()
        {
            RaiseChanged();
        }
    }
}
