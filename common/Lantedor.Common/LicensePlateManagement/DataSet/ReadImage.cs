// Written from its callers in 045 (the images of one read, exported with a session).
namespace Lantedor.LicensePlateManagement.DataSet
{
    public class ReadImage
    {
        public byte[] ContextImage { get; set; }
        public byte[] LprImage { get; set; }
    }
}
