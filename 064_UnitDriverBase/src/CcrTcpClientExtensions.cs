/*
 * Gives socket async calls a success test that counts a null SocketAsyncEventArgs as failure, plus
 * a holder for one call's delegate, send buffer, byte count and completion handler.
 */
using System.Net.Sockets;
using Lantedor;
using Microsoft.Ccr.Core;

namespace UnitDriverBase
{
    public static class CcrTcpClientExtensions
    {
        public static bool IsSuccess(this SocketAsyncEventArgs args)
        {
            return args != null && args.SocketError == SocketError.Success;
        }
    }

    internal class AsyncCallData
    {
        public SocketAsyncCall asyncCall;
        public byte[] dataToSend;
        public int nbBytes;
        public System.EventHandler<SocketAsyncEventArgs> customHandler;
        public delegate bool SocketAsyncCall(SocketAsyncEventArgs args);
    }
}
