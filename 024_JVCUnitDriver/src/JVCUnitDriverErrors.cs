// The namespace JVCUnit.cs imports. No type of it is used by the driver's code, so it is
// declared here with nothing in it (the namespace was absent from the first commit).
namespace JVCUnitDriver.JVCUnitDriverErrors
{
}
