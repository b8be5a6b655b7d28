using System;

namespace Lantedor.AccessControl.Interfaces.Services
{
    /// <summary>Marks a credential entry control: its name (a resource id, or a plain name) and the operation it serves.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CredentialEntryControlAttribute : Attribute
    {
        public CredentialEntryControlAttribute(int nameResourceId, CardEntryControlType cardEntryControlType)
        {
            NameResourceId = nameResourceId;
            CardEntryControlType = cardEntryControlType;
        }

        public int NameResourceId { get; }

        public CardEntryControlType CardEntryControlType { get; }

        /// <summary>A plain name, shown instead of the resource's when set.</summary>
        public string EntryName { get; set; }
    }
}
