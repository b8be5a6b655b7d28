/*
 * Turns two playback notifications into events sent back through IUnitDriverCallbacks for one
 * playback entity of one unit, and asks the playback engine to stop that entity when playback
 * cannot go on. The ids, callback interface and engine are fixed at construction, so each helper
 * is bound to a single entity. StartTimeCallback reports a start-time change and then stops the
 * entity; StartReplayCallback reports a start or resume and stops the entity only when no first
 * packet time was given. Both return true in every case.
 */
using System;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace BoschDivar700UnitDriver
{
    internal class PlaybackCallbackHelper
    {
        #region Fields
        public readonly Guid PlaybackEntityGuid;
        public readonly Guid UnitGuid;
        public readonly IUnitDriverCallbacks CallbackInterface;

        private readonly BoschDivar700PlaybackEngine m_playbackEngine;
        public readonly Port<DateTime> DateTimePort = new Port<DateTime>(); 
        #endregion
 
        #region Ctors
        public PlaybackCallbackHelper(Guid playbackEntityGuid, Guid unitGuid, IUnitDriverCallbacks callbackInterface, BoschDivar700PlaybackEngine engine)
        {
            m_playbackEngine = engine;
            PlaybackEntityGuid = playbackEntityGuid;
            UnitGuid = unitGuid;
            CallbackInterface = callbackInterface;
        }
        #endregion
         
        /// <summary>
        /// The event is sent before the stop request, so the new start time is reported even though
        /// the entity is stopped right after.
        /// </summary>
        public bool StartTimeCallback(DateTime startTime)
        {
            OnEvent onEvent = new OnEvent(EventType.PlaybackStartTimeChanged, PlaybackEntityGuid);
            onEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackStartTimeOfDay, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(startTime)));
            CallbackInterface.SendBackEvent(UnitGuid, onEvent);

            // With a null engine the stop is skipped and only the event is sent.
            if (m_playbackEngine != null)
            {
                m_playbackEngine.StopPlaybackEntity(PlaybackEntityGuid);
            }

            return true;
        }
        public bool StartReplayCallback(DateTime firstPacketTime)
        {
            OnEvent onEvent = new OnEvent(EventType.PlaybackStartOrResumed, PlaybackEntityGuid);

            // DateTime.MinValue marks that no first packet time is known. In that case the event
            // reports that the start was not sent, and the entity is stopped before the event goes
            // out.
            if (firstPacketTime != DateTime.MinValue)
            {
                onEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackStartSent, true));
                onEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackFirstPacketTime, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(firstPacketTime)));
            }
            else
            {
                onEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackStartSent, false));

                if (m_playbackEngine != null)
                {
                    m_playbackEngine.StopPlaybackEntity(PlaybackEntityGuid);
                }
            }

            CallbackInterface.SendBackEvent(UnitGuid, onEvent);

            return true;
        }
    }
}
