using System;
using Lantedor.Sentinel.Common.Enumerations;

// Written from its caller in 049 (FeatureAvailability/FeatureManagementPresenter, which lists the FeaturesGuid
// fields that carry this attribute).
namespace Lantedor.Synergis.Common.Config.Privileges
{
    /// <summary>
    /// How the feature-availability admin page shows a feature of FeaturesGuid: its name and description
    /// (resource numbers), its image, the features listed under it, the feature whose availability decides
    /// whether it is listed at all, and its initial availability on an appliance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class FeatureAttributes : Attribute
    {
        private string[] m_children = new string[0];

        public FeatureAttributes(int name, int description)
        {
            Name = name;
            Description = description;
        }

        /// <summary>Resource number of the feature's name (TLanguage).</summary>
        public int Name { get; private set; }

        /// <summary>Resource number of the feature's description (TLanguage).</summary>
        public int Description { get; private set; }

        public Images.SmallImage Image { get; set; }

        /// <summary>The FeaturesGuid values of the features shown under this one.</summary>
        public string[] Children
        {
            get { return m_children; }
            set { m_children = value ?? new string[0]; }
        }

        /// <summary>The FeaturesGuid value that must be available for the feature to be listed; empty for always.</summary>
        public string LicenseCheck { get; set; }

        /// <summary>The availability an appliance starts with.</summary>
        public bool ApplianceInitialValue { get; set; }
    }
}
