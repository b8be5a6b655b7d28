/*
 * Turns a unit's end-point settings into add-unit requests and keeps its communication type
 * consistent with what the unit supports. GetAddUnitInfos lazily expands one of four cases into
 * AddIntrusionUnitInfo items: a port range, a range of IPv4 last octets (using LastDigit for the
 * start), a single IP end point, or a serial COM port. FixComTypeBasedOnCapabilities forces the
 * type when only one kind is supported, and CopyTo copies the end-point fields between two
 * settings objects.
 */
using Lantedor.IntrusionDetection.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Net;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.IntrusionDetection.Module
{
    static class AddUnitExtensions
    {
        public static int LastDigit(this IPAddress address)
        {
            var byteAddr = address.GetAddressBytes();
            return byteAddr.Length >= 4 ? byteAddr[3] : -1;
        }

        /// <summary>
        /// An iterator, so the settings are read only when the sequence is enumerated; when both
        /// range flags are set, the port range wins.
        /// </summary>
        public static IEnumerable<AddIntrusionUnitInfo> GetAddUnitInfos(this IUnitEndPointSettings configControl, Guid extension)
        {
            switch (configControl.CommunicationType)
            {
                case CommunicationType.Ip:
                    if (configControl.IsPortRangeEnabled)
                    {
                        // The range is inclusive, so ports 4000 to 4002 yield three infos on one
                        // address; a start above the end yields nothing.
                        for (var port = configControl.FromCommandPort; port <= configControl.ToCommandPort; port++)
                        {
                            yield return new AddIntrusionUnitInfo(extension, configControl.FromIpAddress, port);
                        }
                    }
                    else if (configControl.IsIpRangeEnabled)
                    {
                        var baseAddress = configControl.FromIpAddress.ToString().Substring(0, configControl.FromIpAddress.ToString().LastIndexOf(".", StringComparison.InvariantCulture) + 1);
                        var startLastDigit = configControl.FromIpAddress.LastDigit();
                        for (int i = startLastDigit; i <= configControl.ToIpAddressLastDigit; i++)
                        {
                            yield return new AddIntrusionUnitInfo(extension, IPAddress.Parse(baseAddress + i), configControl.FromCommandPort);
                        }
                    }
                    else
                    {
                        yield return new AddIntrusionUnitInfo(extension, configControl.FromIpAddress, configControl.FromCommandPort);
                    }

                    break;

                case CommunicationType.Serial:
                    // A serial unit is identified only by its COM port number.
                    yield return new AddIntrusionUnitInfo(extension, (int)configControl.SelectedComPort);
                    break;
            }
        }

        public static void FixComTypeBasedOnCapabilities(this IUnitEndPointSettings settings)
        {


            // The type is left unchanged when several types are supported or when neither
            // single-type check matches.
            if (!settings.CommunicationCapabilities.SupportsMultipleCommunicationTypes())
            {
                if (settings.CommunicationCapabilities.SupportsOnlyIP())
                {
                    settings.CommunicationType = CommunicationType.Ip;
                }
                else if (settings.CommunicationCapabilities.SupportsOnlySerial())
                {
                    settings.CommunicationType = CommunicationType.Serial;
                }
            }
        }

        public static void CopyTo(this IUnitEndPointSettings source, IUnitEndPointSettings target)
        {
            // A null on either side makes the call do nothing instead of throwing.
            if (source != null && target != null)
            {
                target.CommunicationCapabilities = source.CommunicationCapabilities;
                target.CommunicationType = source.CommunicationType;
                target.FromCommandPort = source.FromCommandPort;
                target.FromIpAddress = source.FromIpAddress;
                target.IsIpRangeEnabled = source.IsIpRangeEnabled;
                target.IsIPv6Enabled = source.IsIPv6Enabled;
                target.IsPortRangeEnabled = source.IsPortRangeEnabled;
                target.SelectedComPort = source.SelectedComPort;
                target.ToCommandPort = source.ToCommandPort;
                target.ToIpAddressLastDigit = source.ToIpAddressLastDigit;
            }
        }
    }
}
