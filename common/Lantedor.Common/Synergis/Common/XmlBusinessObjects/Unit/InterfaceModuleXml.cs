// Written from 039's callers (the unit's peripherals page, its drill-down and unit swapper): the settings every
// interface module keeps in its entity's XmlInfo, whatever its kind.
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Unit
{
    public class InterfaceModuleXml : Lantedor.Sentinel.Common.XmlBusinessObjects.XmlBusinessObjectBase
    {
        /// <summary>True when the module was configured here, so that the peripherals page may change and delete it.</summary>
        public bool SecurityCenterHasOwnership { get; set; }

        /// <summary>True until the unit's extension has created the module on the unit.</summary>
        public bool ToBeCreated { get; set; }

        /// <summary>True until the unit's extension has deleted the module from the unit.</summary>
        public bool ToBeDeleted { get; set; }

        public override string Serialize() => SpecificXmlText.Serialize(this);

        public static InterfaceModuleXml Deserialize(string xml) => SpecificXmlText.Deserialize<InterfaceModuleXml>(xml);
    }
}
