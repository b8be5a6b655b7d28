/*
 * Attribute usable on any code element that carries three optional string values.
 */
using System;
using System.Linq;

namespace DahuaUnitDriver.DahuaSdk
{
    [AttributeUsage(AttributeTargets.All)]
    public class ResolutionAttribute : Attribute
    {
        /// <summary>
        /// Each property stays null unless set where the attribute is applied.
        /// </summary>
        public string Pal { get; set; }
        public string Ntsc { get; set; }
        public string Name { get; set; }
    }
}
