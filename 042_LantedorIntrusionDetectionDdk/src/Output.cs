/*
 * Abstract base for a panel output. Identity comes from its runtime type and UniqueId, and the
 * settings hooks do nothing by default.
 */
namespace Lantedor.IntrusionDetection.Ddk
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Defines an output the intrusion panel.
    /// </summary>
    public abstract class Output : IOutput
    {
        /// <summary>
        /// Gets the active state
        /// </summary>
        public abstract OutputState ActiveState { get; set; }

        /// <inheritdoc />
        public string UniqueId { get; set; }

        /// <inheritdoc />
        public Guid EntityGuid { get; set; }

        /// <inheritdoc />
        public virtual void ApplySettings(XElement configuration)
        {
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // An object of another subclass is unequal even when its UniqueId matches.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // UniqueId must be non-null here and in GetHashCode, because both call methods on it.
            return ((Output)obj).UniqueId.Equals(UniqueId);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Uses UniqueId only, which matches Equals.
            return UniqueId.GetHashCode();
        }

        /// <inheritdoc />
        public virtual XElement GetSettings()
        {
            // The base has no settings to return.
            return null;
        }
    }
}
