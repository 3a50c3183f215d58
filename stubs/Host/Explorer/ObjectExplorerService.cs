// Stand-in for the SSMS 2012 host class ObjectExplorerService (not the product's code): it holds
// the Object Explorer tree in the private field objectExplorerTree, which the add-in reads by
// reflection. The nodes of the tree that are Object Explorer nodes implement INodeInformation.
// The host makes it over its tree (the constructor).
using System.Windows.Forms;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace Microsoft.SqlServer.Management.SqlStudio.Explorer
{
    /// <summary>
    /// The Object Explorer of the host.
    /// </summary>
    public class ObjectExplorerService : IObjectExplorerService
    {
        private TreeView objectExplorerTree = null;

        /// <summary>
        /// Initializes a new instance over the given Object Explorer tree.
        /// </summary>
        /// <param name="ObjectExplorerTree">The Object Explorer tree.</param>
        public ObjectExplorerService(TreeView ObjectExplorerTree)
        {
            objectExplorerTree = ObjectExplorerTree;
        }

        /// <summary>
        /// Gets the selected node of the tree, when it is an Object Explorer node.
        /// </summary>
        /// <param name="ArraySize">The number of selected nodes: 1, or 0 when none is.</param>
        /// <param name="Nodes">The selected nodes.</param>
        public void GetSelectedNodes(out int ArraySize, out INodeInformation[] Nodes)
        {
            INodeInformation selected = objectExplorerTree.SelectedNode as INodeInformation;

            Nodes = (selected == null) ? new INodeInformation[0] : new INodeInformation[] { selected };
            ArraySize = Nodes.Length;
        }
    }
}
