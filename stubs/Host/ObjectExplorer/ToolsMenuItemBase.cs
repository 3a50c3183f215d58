// Stand-in for the SSMS 2012 host class ToolsMenuItemBase (not the product's code): the base of an
// Object Explorer context menu entry; the host sets Parent to the node the menu is shown on.
namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The base of an Object Explorer context menu entry.
    /// </summary>
    public abstract class ToolsMenuItemBase
    {
        /// <summary>
        /// Gets or sets the node the menu is shown on.
        /// </summary>
        public INodeInformation Parent { get; set; }

        /// <summary>
        /// Runs the entry.
        /// </summary>
        protected abstract void Invoke();

        /// <summary>
        /// Copies the entry.
        /// </summary>
        /// <returns>The copy.</returns>
        public abstract object Clone();
    }
}
