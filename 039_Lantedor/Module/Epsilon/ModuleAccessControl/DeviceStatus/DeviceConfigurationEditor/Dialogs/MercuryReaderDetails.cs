// Written from its caller, the Mercury reader settings (its view shipped without this control): the details of a
// Mercury reader, with its OSDP 2 details inside, shown on the settings they belong to (its presenter, which it takes
// as its data context).
using System.Windows.Controls;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    public class MercuryReaderDetails : UserControl
    {
        internal readonly MercuryOSDP2ReaderDetails m_mercuryOSDP2DetailsCtl = new MercuryOSDP2ReaderDetails();
        private MercuryReaderSettings m_presenter;

        public MercuryReaderDetails()
        {
            Content = m_mercuryOSDP2DetailsCtl;
        }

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
