/*
 * Names the request actions and message parameters used in server requests.
 */
namespace PelvoRia
{
    public enum PelvivoMsgAction
    {
        CameraList = 0,
        CameraStateList,
    }

    public enum PelvivoMsgParam
    {
        Unknown = 0,
        MacAddress,
    }
}
