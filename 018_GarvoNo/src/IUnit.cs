using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;
using Microsoft.Ccr.Core;

namespace GarvoNo
{
    public interface IUnit
    {
        /// <summary>
        /// Returns the unique identifier of the unit.
        /// </summary>
        string MacAddress { get; }

        /// <summary>
        /// Returns capabilities of the unit.
        /// </summary>
        UnitConfiguration Capabilites { get; }

        /// <summary>
        /// Connects to unit.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="responseMsg"></param>
        /// <returns>A <see cref="IEnumerator"/> with CCR compliant <see cref="ITask"/>'s to control 
        /// the connection state-machine.</returns>
        IEnumerator<ITask> Connect(
            string ipAddress,
            ResponseMsg responseMsg);

        /// <summary>
        /// Tells if we are connected to unit.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Disconnects from unit.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Synchronous, with no response message.
        /// </summary>
        void Ping();

        /// <summary>
        /// Get the bitmap header (the specification of a frame dimensions).
        /// </summary>
        /// <param name="inputId">The video channel index.</param>
        /// <param name="responseCallback">Receives the raw response of the query.</param>
        /// <param name="responseMsg">The response of the query.</param>
        /// <returns>A <see cref="IEnumerator"/> with CCR compliant <see cref="ITask"/>'s to control 
        /// the connection state-machine.
        /// Use the <paramref name="responseMsg"/> parameter to know the result and get an error message when it fails.</returns> 
        IEnumerator<ITask> GetBitmapHeader(int inputId, Unit.ResponseCallback responseCallback, ResponseMsg responseMsg);

        /// <summary>
        /// Start receiving H26x frames on input.
        /// </summary>
        /// <param name="inputId">The video channel index.</param>
        /// <param name="destinationIp">An ip address to use as destination.</param>
        /// <param name="destinationPort">A port to use as destination.</param>
        /// <param name="responseMsg">The response of the query.</param>
        /// <returns>A <see cref="IEnumerator"/> with CCR compliant <see cref="ITask"/>'s to control 
        /// the connection state-machine.
        /// Use the <paramref name="responseMsg"/> parameter to know the result and get an error message when it fails.
        /// </returns>
        IEnumerator<ITask> StartVideoInput(int inputId, string destinationIp, int destinationPort, ResponseMsg responseMsg);

        /// <summary>
        /// Stop receiving H26x frames on input.
        /// </summary>
        /// <param name="inputId">The video channel index.</param>
        void StopVideoInput(int inputId);

        /// <summary>
        /// Ping the video channel.
        /// </summary>
        /// <param name="inputId">The video channel index.</param>
        void PingVideoInput(int inputId);

        /// <summary>
        /// Send a PTZ aux command to the unit.
        /// </summary>
        /// <param name="inputId">The video channel index.</param>
        /// <param name="command">The aux command type.</param>
        /// <param name="ptzParams">Parameters for the command.</param>
        /// <param name="responseMsg">The response of the query.</param>
        /// <returns>A <see cref="IEnumerator"/> with CCR compliant <see cref="ITask"/>'s to control 
        /// the connection state-machine.
        /// Use the <paramref name="responseMsg"/> parameter to know the result and get an error message when it fails.
        /// </returns>
        IEnumerator<ITask> ControlPtz(int inputId, CommandType command, ParamValuePairContainer ptzParams, ResponseMsg responseMsg);

        /// <summary>
        /// Query sequences of video from unit.
        /// </summary>
        /// <param name="inputId">The video channel index.</param>
        /// <param name="startDate">The seek start date.</param>
        /// <param name="endData">The seek end date.</param>
        /// <param name="sequences">A collection that will receive the matched sequences.</param>
        /// <param name="responseMsg">The response of the query.</param>
        /// <returns>A <see cref="IEnumerator"/> with CCR compliant <see cref="ITask"/>'s to control 
        /// the connection state-machine.
        /// Use the <paramref name="responseMsg"/> parameter to know the result and get an error message when it fails.
        /// </returns>
        IEnumerator<ITask> QuerySequences(int inputId, DateTime startDate, DateTime endData, List<ISequence> sequences, ResponseMsg responseMsg);
        
        /// <summary>
        /// Opens the recording on inputId at startDate into playback. The outcome is reported
        /// through responseMsg.
        /// </summary>
        IEnumerator<ITask> OpenSequence(int inputId, DateTime startDate, IPlayback playback, ResponseMsg responseMsg);

        /// <summary>
        /// Marks the time range on inputId as protected. Completion and errors are reported through
        /// responseMsg.
        /// </summary>
        IEnumerator<ITask> ProtectSequence(int inputId, DateTime sequenceProtectionStart, DateTime sequenceProtectionEnd, ResponseMsg responseMsg);

        /// <summary>
        /// Removes the protection from the time range on inputId. Completion and errors are
        /// reported through responseMsg.
        /// </summary>
        IEnumerator<ITask> UnprotectSequence(int inputId, DateTime sequenceProtectionStart, DateTime sequenceProtectionEnd, ResponseMsg responseMsg);
    }
}
