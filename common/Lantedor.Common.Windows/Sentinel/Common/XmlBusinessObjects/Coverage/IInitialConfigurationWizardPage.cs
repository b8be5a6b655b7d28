// Written from its callers in 054.
namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    public interface IInitialConfigurationWizardPage
    {
    }
}
