// Stand-in for the SSMS 2012 host interface IObjectExplorerService (not the product's code).
namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The Object Explorer of the host.
    /// </summary>
    public interface IObjectExplorerService
    {
        /// <summary>
        /// Gets the selected nodes of the Object Explorer tree.
        /// </summary>
        /// <param name="ArraySize">The number of selected nodes.</param>
        /// <param name="Nodes">The selected nodes.</param>
        void GetSelectedNodes(out int ArraySize, out INodeInformation[] Nodes);
    }
}
