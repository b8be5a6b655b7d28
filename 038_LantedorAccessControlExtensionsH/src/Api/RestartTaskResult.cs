/*
 * Outcome codes for a restart task. None is the default value, so it stands for no result rather
 * than success.
 */
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Ciphers = Lantedor.Platform.Common.Security.Ciphers;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api
{
    public enum RestartTaskResult
    {
        None,
        Succeeded,
        CommandError,
        RestartEventTimeout,
        NotSupported,
        ManualResetEventForTaskRestartWasDisposed,
    }
}
