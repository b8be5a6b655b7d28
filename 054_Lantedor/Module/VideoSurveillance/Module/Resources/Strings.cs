// The video module's resource strings by name, written from their callers in 054 (the archive transfer page); the
// translations are not in the checkout.
namespace Lantedor.VideoSurveillance.Module.Resources
{
    public enum Strings
    {
        ConfirmDelete = 1,
        ValidationArchiverTransferContentDelete,
        ValidationArchiverTransferContentNoSources,
    }
}
