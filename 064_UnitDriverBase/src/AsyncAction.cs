/*
 * Runs an Action as a CCR iterator task, with an optional timeout that cancels it, and records the
 * outcome on a ResponseMsg. The main overload starts a one-shot timer that trips a cancellation
 * token, then waits for either branch of the returned port. It then disposes the timer and sets OK
 * status, or UnknownError with the caught exception. The two shorter overloads reuse it with a
 * fixed 60-second timeout inside a SafeIterativeTask.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Ccr.Core;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public class AsyncAction
    {
        public static IEnumerator<ITask> Execute(ResponseMsg responseMsg, uint timeout, Action action)
        {
            var cts = new CancellationTokenSource();

            //Used to cancel the operation if a timeout is set
            System.Timers.Timer timer = null;
            // A timeout of zero creates no timer, so the action can then only end by finishing or
            // failing.
            if (timeout != 0)
            {
                // The timeout is in seconds, so 5 gives 5000 ms, and with AutoReset off the timer
                // fires at most once.
                timer = new System.Timers.Timer(timeout * 1000) { AutoReset = false };
                timer.Elapsed += (s, e) => 
                {
                    cts.Cancel();
                };
                timer.Start();
            }

            var port = CcrHelpers.DoCancellableAsyncOperation(action, cts.Token);

            var success = false;
            Exception ex = null;
            yield return port.Choice(_ =>
                {
                    success = true;
                },
                e =>
                {
                    success = false;
                    ex = e;
                });

            // Disposing the timer once either branch has run stops it from firing cancellation
            // after the action has already ended.
            if (timer != null)
                timer.Dispose();

            if (success)
            {
                responseMsg.ResetToOkStatus();
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Async action failed.");
                responseMsg.Exception = ex;
            }
        }

        public static IEnumerator<ITask> Execute(ResponseMsg responseMsg, Action action)
        {
            yield return new SafeIterativeTask(() => Execute(responseMsg, 60, action));
        }

        public static SafeIterativeTask Execute(Action action)
        {
            // The outcome is written to a new ResponseMsg that the caller never receives.
            return new SafeIterativeTask(() => Execute(new ResponseMsg(), 60, action));
        }
    }
}
