// Written from its caller, the Mercury reader settings (its view shipped without this control): the OSDP 2 details
// of a Mercury reader, shown on the settings they belong to (its presenter, which it takes as its data context).
using System.Windows.Controls;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    public class MercuryOSDP2ReaderDetails : UserControl
    {
        private MercuryReaderSettings m_presenter;

        public MercuryReaderSettings Presenter
        {
            get { return m_presenter; }
            set
            {
                m_presenter = value;
                DataContext = value;
            }
        }
    }
}
