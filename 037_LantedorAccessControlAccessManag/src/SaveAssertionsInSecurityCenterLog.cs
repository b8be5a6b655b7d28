using System.Diagnostics;
using System;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.AccessManager 
{ 
    /// <summary>
    /// This class allows us to catch assertions made in the AccessManager and log them
    /// </summary> 
    internal class SaveAssertionsInSecurityCenterLog : TraceListener
    {
        /// <summary>
        /// Plain Write and WriteLine calls go to this DefaultTraceListener, so only assertion
        /// failures reach the product log.
        /// </summary>
        private readonly TraceListener m_base;
        private readonly ILogger m_logger;

        /// <summary>
        ///     Saves the assertions in security center log.
        /// </summary>
        public SaveAssertionsInSecurityCenterLog(ILogger logger)
        {
            m_base = new DefaultTraceListener();
            m_logger = logger;
        }

        /// <summary>
        ///     Assert
        /// </summary>
        /// <param name="message"></param>
        
        public override void Fail(string message)
        {
            // A missing detail message becomes an empty string so both overloads share one log
            // format.
            Fail(message, "");
        }
        
        /// <summary>
        ///     Assert with detail message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="detailMessage"></param>
        public override void Fail(string message, string detailMessage)
        {
            // Line breaks in the stack trace become "--" so the whole trace stays on one line of
            // the detailed message. No dialog is shown and execution continues after a failed
            // assertion.
            m_logger.TraceError(new TraceEntry(String.Format("Assertion failure: {0}", message)).SetDetailedMessage(" {0} at {1}", detailMessage, Environment.StackTrace.Replace("\n", "--")));
        }
        /// <summary>
        ///     Write in the TraceListner
        /// </summary>
        /// <param name="message"></param>
        public override void Write(string message)
        {
            m_base.Write(message);
        }
        
        /// <summary>
        ///     Write Line in the TraceListner
        /// </summary>
        /// <param name="message"></param>
        public override void WriteLine(string message)
        {
            m_base.WriteLine(message);
        }
    }
}
