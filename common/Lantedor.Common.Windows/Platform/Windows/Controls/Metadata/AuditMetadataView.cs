// Written from its callers in 054 (the vault shows the audit metadata of an exported file or snapshot): the
// workstation, export time and operator the export recorded; nothing when the file holds none.
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Reporting.Video;

namespace Lantedor.Platform.Windows.Controls.Metadata
{
    public partial class AuditMetadataView : System.Windows.Controls.UserControl
    {
        private readonly TextBlock m_workstation = new TextBlock();
        private readonly TextBlock m_exportTime = new TextBlock();
        private readonly TextBlock m_operator = new TextBlock();

        public AuditMetadataView()
        {
            var panel = new StackPanel { Margin = new System.Windows.Thickness(8) };
            panel.Children.Add(m_workstation);
            panel.Children.Add(m_exportTime);
            panel.Children.Add(m_operator);
            Content = panel;
        }

        /// <summary>Shows the metadata (null for none).</summary>
        public void Initialize(G64xAuditMetadata metadata)
        {
            m_workstation.Text = metadata?.WorkstationName;
            m_exportTime.Text = metadata?.ExportTime;
            m_operator.Text = metadata?.OperatorName;
        }
    }
}
