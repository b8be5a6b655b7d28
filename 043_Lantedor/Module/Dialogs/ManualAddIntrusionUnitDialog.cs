// The manual add dialog of the intrusion unit enroller, which the checkout names and does not hold; its plainest
// working form, written from the enroller's calls: the unit's end point (one address, a range of addresses or
// ports, or a serial port) and the Add that enrols every unit the settings give.
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using IntrusionDetection.UnitDiscovery;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Unit;

namespace Lantedor.IntrusionDetection.Module.Dialogs
{
    /// <summary>Adds intrusion units by hand: the end point settings, then Add, which hands their units to the enroller.</summary>
    public class ManualAddIntrusionUnitDialog : Window
    {
        private readonly TextBox m_fromAddress = new TextBox();
        private readonly TextBox m_toLastDigit = new TextBox();
        private readonly TextBox m_fromPort = new TextBox();
        private readonly TextBox m_toPort = new TextBox();
        private readonly TextBox m_serialPort = new TextBox();
        private IntrusionUnitEnroller m_enroller;

        public ManualAddIntrusionUnitDialog()
        {
            var panel = new StackPanel { Margin = new Thickness(8) };
            foreach (var field in new[] { Tuple.Create("IP address", m_fromAddress), Tuple.Create("To last digit", m_toLastDigit), Tuple.Create("Port", m_fromPort), Tuple.Create("To port", m_toPort), Tuple.Create("Serial port", m_serialPort) })
            {
                panel.Children.Add(new Label { Content = field.Item1 });
                panel.Children.Add(field.Item2);
            }

            var add = new Button { Content = "Add", IsDefault = true, Margin = new Thickness(0, 8, 0, 0) };
            add.Click += (s, e) => AddUnits();
            panel.Children.Add(add);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>The extension (driver) the units are added with.</summary>
        public Guid Extension { get; set; }

        public UnitEndPointSettings Settings { get; } = new UnitEndPointSettings { CommunicationCapabilities = CommunicationCapabilities.Ip | CommunicationCapabilities.Serial };

        public void Initialize(IWorkspace workspace, IntrusionUnitEnroller enroller)
        {
            m_enroller = enroller;
        }

        /// <summary>Fills the fields from what the manual add starts with.</summary>
        public void PopulateFields(AddIntrusionUnitConfig config)
        {
            Extension = config.Extension;
            Settings.CommunicationType = string.IsNullOrEmpty(config.SerialPort) ? CommunicationType.Ip : CommunicationType.Serial;
            m_fromAddress.Text = config.IP?.ToString() ?? string.Empty;
            m_fromPort.Text = config.CommandPort == 0 ? string.Empty : config.CommandPort.ToString();
            m_toLastDigit.Text = m_toPort.Text = string.Empty;
            m_serialPort.Text = config.SerialPort ?? string.Empty;
        }

        public void Display()
        {
            Show();
            Activate();
        }

        /// <summary>Reads the fields into the settings: a last digit makes an address range, a second port a port range.</summary>
        private void ReadFields()
        {
            IPAddress address;
            Settings.FromIpAddress = IPAddress.TryParse(m_fromAddress.Text, out address) ? address : null;
            Settings.FromCommandPort = int.TryParse(m_fromPort.Text, out int port) ? port : 0;
            Settings.IsIpRangeEnabled = int.TryParse(m_toLastDigit.Text, out int lastDigit);
            Settings.ToIpAddressLastDigit = lastDigit;
            Settings.IsPortRangeEnabled = int.TryParse(m_toPort.Text, out int toPort);
            Settings.ToCommandPort = toPort;
            string serial = m_serialPort.Text.Trim();
            Settings.SelectedComPort = serial.StartsWith("COM", StringComparison.OrdinalIgnoreCase) && int.TryParse(serial.Substring(3), out int com) ? com : 0;
            if (Settings.SelectedComPort != 0 && Settings.FromIpAddress == null)
                Settings.CommunicationType = CommunicationType.Serial;
            else if (Settings.FromIpAddress != null)
                Settings.CommunicationType = CommunicationType.Ip;
        }

        private void AddUnits()
        {
            ReadFields();
            m_enroller.AddUnits(Settings.GetAddUnitInfos(Extension).ToList(), true);
            Hide();
        }
    }
}
