// Stand-in for the SSMS 2012 host interface IWinformsMenuHandler (not the product's code).
using System.Windows.Forms;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// A context menu entry that gives its own WinForms menu items.
    /// </summary>
    public interface IWinformsMenuHandler
    {
        /// <summary>
        /// Gets the menu items to show in the node's context menu.
        /// </summary>
        /// <returns>The menu items.</returns>
        ToolStripItem[] GetMenuItems();
    }
}
