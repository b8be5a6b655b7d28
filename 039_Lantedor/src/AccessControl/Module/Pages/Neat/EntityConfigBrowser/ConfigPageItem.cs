/*
 * Pairs a page name with a configuration tab page; both are set once by the constructor and cannot
 * be changed from outside afterwards.
 */
using Lantedor.Synergis.Windows.Data.Interfaces;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
  public class ConfigPageItem
  {
    /// <summary>
    /// Page name
    /// </summary>
    public string Name { get; private set; }
    /// <summary>
    /// Page 
    /// </summary>
    public IConfigurationTabPage Page { get; private set; }

    public ConfigPageItem(string name, IConfigurationTabPage page)
    {
      Name = name;
      Page = page;
    }
  }

}
