using System.Collections.Generic;
using Microsoft.Ccr.Core;
using StretchSDKWrapper;
using UnitDriverBase;
using UnitDriverCommon;

namespace StretchUnitDriver
{
    public partial class StretchUnitDriver
    {
        /// <summary>Closes a board probed by a scan or left by a failed connect, and lets its client go.</summary>
        private IEnumerator<ITask> ReleaseBoard(StretchSDKClient stretchSDK)
        {
            yield return new SafeIterativeTask(() => AsyncAction.Execute(new ResponseMsg(), () => stretchSDK.CloseBoard(null)));
            stretchSDK.Dispose();
        }
    }
}
