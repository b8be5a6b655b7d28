// Written from its callers in 039 (the initial configuration wizard's cardholders page): the client application's
// initial configuration wizard, which runs the modules' pages and, once it ends, starts what they chose. The client
// application (the host) runs that wizard and hands its state machine to the pages; nothing in the checkout does.
namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    public interface IInitialConfigurationWizardStateMachine
    {
        /// <summary>Whether the cardholder management task is opened when the wizard ends.</summary>
        bool ShouldStartCardholderManagementTask { get; set; }

        /// <summary>Whether the import tool is started when the wizard ends.</summary>
        bool ShouldLaunchImportTool { get; set; }
    }
}
