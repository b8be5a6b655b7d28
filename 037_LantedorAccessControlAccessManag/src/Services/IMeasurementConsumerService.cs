using System;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>
    /// Takes in measurements pushed by an observable source once subscribed to it.
    /// </summary>
    public interface IMeasurementConsumerService
    {
        // Summary:
        //     Subscribes to the source.
        //
        // Parameters:
        //   source:
        //     The source that will push the measurements.
        void Subscribe(IObservable<IMeasurement> source);
    }
}
