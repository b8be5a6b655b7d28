namespace Lantedor.Net.Streaming.Rtsp.Message.Authentication
{
    /// <summary>Gives the RTSP server the password of a user, to check the credentials a request carries.</summary>
    public interface IPasswordProvider
    {
        bool GetPassword(string username, out string password);
    }
}
