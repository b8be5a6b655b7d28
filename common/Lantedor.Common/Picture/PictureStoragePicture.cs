// Written from its callers (040's visitor reports insert the picture column by this name; the merge methods fill it).
namespace Lantedor.Picture
{
    public static class PictureStoragePicture
    {
        public const string CardholderPictureField = "CardholderPicture";
    }
}
