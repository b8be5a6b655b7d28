/*
 * Marks a role class with its role type guid and display data. The guid text is parsed when the
 * attribute is read through reflection, so a malformed string throws a FormatException then, not
 * at compile time.
 */
using System;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.RoleManagement
{
    /// <summary>The role type a role class serves (its guid), with its name, description and images as the Config Tool shows them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class RolePropertyAttribute : Attribute
    {
        public RolePropertyAttribute(string roleType, bool isHidden, int nameResourceId, int descriptionResourceId, Images.SmallImage smallImage, Images.LargeImage largeImage)
        {
            RoleType = new Guid(roleType);
            IsHidden = isHidden;
            NameResourceId = nameResourceId;
            DescriptionResourceId = descriptionResourceId;
            SmallImage = smallImage;
            LargeImage = largeImage;
        }

        public Guid RoleType { get; private set; }
        public bool IsHidden { get; private set; }
        public int NameResourceId { get; private set; }
        public int DescriptionResourceId { get; private set; }
        public Images.SmallImage SmallImage { get; private set; }
        public Images.LargeImage LargeImage { get; private set; }
        /// <summary>
        /// The only optional value, given as a named argument; it is null when omitted.
        /// </summary>
        public string MinimumServerVersion { get; set; }
    }
}
