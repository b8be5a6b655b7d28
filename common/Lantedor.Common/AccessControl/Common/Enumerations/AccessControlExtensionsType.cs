// Written from 039's callers (the peripherals page shows an output's state for these extension kinds only): the
// extension kinds of access-control units, by their number (IBOAccessControlUnit.ExtensionType). 3 and 8 are the
// numbers 039's own code gives the VertX kinds (the synchronization page's VertX check, the enroller's V1000
// constant); the other two numbers are not in the checkout and are numbers no kind has here (the page's switch
// needs them distinct).
namespace Lantedor.AccessControl.Common.Enumerations
{
    public enum AccessControlExtensionsType : byte
    {
        Vertx = 3,
        VertxV1000 = 8,
        VertxV2000 = 254,
        NetworkDevice = 255,
    }
}
