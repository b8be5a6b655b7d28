/*
 * Connect and disconnect notifications, given both as delegates and as an interface whose DispIds
 * fix dispatch numbers 1 and 2.
 */
using System.Runtime.InteropServices;

namespace GarvoNo
{
    public delegate void OnConnectDelegate();
    public delegate void OnDisconnectDelegate(string errorMessage);

    public interface IUnitEvents
    {
        [DispId(1)]
        void OnConnect();

        [DispId(2)]
        void OnDisconnect(string errorMessage);
    }
}
