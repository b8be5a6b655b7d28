using System;
using System.Collections.Generic;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;

namespace Lantedor.Synergis.Windows.Data.Options
{
    /// <summary>
    /// The base of a module's options (the [OptionExtension] classes): its settings, by name, start at the defaults its
    /// type declared through <see cref="OptionsExtension.RegisterDependency"/>; it names itself and adds its pages.
    /// </summary>
    [Serializable]
    public abstract class OptionsExtensionBase : Lantedor.Workspace.Options.IOptionsExtension
    {
        private readonly Dictionary<string, object> m_values;

        protected OptionsExtensionBase()
        {
            m_values = new Dictionary<string, object>(OptionsExtension.GetDefaults(GetType()));
            SetProperties();
        }

        /// <summary>The name the workspace knows the extension by.</summary>
        public string InternalName { get; protected set; }

        /// <summary>The extension's order among the others.</summary>
        public int Priority { get; protected set; }

        /// <summary>Gets or sets a setting; null for a setting never declared nor set.</summary>
        public object this[string name]
        {
            get { return m_values.TryGetValue(name, out object value) ? value : null; }
            set { m_values[name] = value; }
        }

        /// <summary>Adds the extension's pages to the options dialog.</summary>
        protected abstract void AddPages(Lantedor.Workspace.Options.IDependencyPropertyContainer container);

        /// <summary>Declares a setting of the extension type and its default (OptionsExtension.RegisterDependency).</summary>
        protected static void RegisterDependency(string name, Type valueType, Type ownerType, object defaultValue)
        {
            OptionsExtension.RegisterDependency(name, valueType, ownerType, defaultValue);
        }

        /// <summary>Reads the settings the extension keeps beside the workspace's ones.</summary>
        protected virtual void LoadOptions()
        {
        }

        /// <summary>Sets <see cref="InternalName"/> and <see cref="Priority"/>.</summary>
        protected abstract void SetProperties();
    }
}
