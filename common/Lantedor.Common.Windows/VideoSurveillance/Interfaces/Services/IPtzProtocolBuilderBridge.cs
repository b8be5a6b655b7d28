// Written from its implementation and caller in 054 (PtzProtocolBuilderBridge runs the native PTZ protocol library in
// an isolated service domain for 64-bit clients; PtzProtocolService calls it through this contract).
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public interface IPtzProtocolBuilderBridge
    {
        /// <summary>The commands the legacy protocol supports, as the native library lists them.</summary>
        string GetSupportedCommandsEx(int legacyId);
    }
}
