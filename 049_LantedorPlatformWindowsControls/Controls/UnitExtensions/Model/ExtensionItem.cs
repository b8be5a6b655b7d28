/*
 * Wraps an IUnitExtension so a list shows its Name through ToString; Id and Name are read from the
 * extension on every call.
 */
using System;
using Lantedor.Synergis.Common.Interfaces.Unit;

namespace Lantedor.Platform.Windows.Controls.UnitExtensions.Model
{
    /// <summary>A unit extension as a list shows it.</summary>
    public class ExtensionItem
    {
        public ExtensionItem(IUnitExtension extension)
        {
            Extension = extension;
        }

        public IUnitExtension Extension { get; }
        public Guid Id => Extension.Id;
        public string Name => Extension.Name;

        public override string ToString() => Name;
    }
}
