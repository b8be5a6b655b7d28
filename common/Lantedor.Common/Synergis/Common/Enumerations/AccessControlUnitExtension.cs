// Written from its caller in 039 (the elevator tile's shunt command): the extension of an access-control unit whose
// readers cannot be shunted. 3 is the number 039's shunt contextual actions compare a unit's extension with for the
// same rule.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AccessControlUnitExtension
    {
        SynergisIPLantedorUnit = 3,
    }
}
