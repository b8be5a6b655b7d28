/*
 * Forwards the static DaylightSavingTimeChangeScheduler event as the argument-free Changed event.
 * The constructor subscribes and Dispose unsubscribes, so the static event keeps this instance
 * reachable until it is disposed.
 */
using Lantedor.TimeZone;
using System;

namespace Lantedor.AccessControl.AccessManager.Services
{
    public class DaylightSavingsTimeFromLantedor : IDaylightSavingsTime, IDisposable
    {
        public event System.Action Changed;

        public DaylightSavingsTimeFromLantedor()
        {
            DaylightSavingTimeChangeScheduler.DaylightSavingTimeChange += OnDaylightSavingTimeChange;
            this.Changed += () => { }; // Set an event handler to avoid null ref exception.
        }

        public void Dispose()
        {
            DaylightSavingTimeChangeScheduler.DaylightSavingTimeChange -= OnDaylightSavingTimeChange;
        }

        private void OnDaylightSavingTimeChange(object sender, DaylightSavingTimeChangeEventArgs e)
        {
            // The sender and event arguments are dropped, so listeners only learn that a change
            // happened.
            Changed();
        }
    }
}
