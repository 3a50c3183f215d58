// Stand-in for the SSMS 2012 host class HierarchyObject (not the product's code): the menu handler
// of an Object Explorer node, holding the entries added to its context menu.
using System.Collections.Generic;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The menu handler of an Object Explorer node.
    /// </summary>
    public class HierarchyObject : IMenuHandler
    {
        private Dictionary<string, object> _children = new Dictionary<string, object>();

        /// <summary>
        /// Adds an entry to the node's context menu, or replaces the entry under the same key.
        /// </summary>
        /// <param name="Key">The key of the entry.</param>
        /// <param name="Child">The entry.</param>
        public void AddChild(string Key, object Child)
        {
            _children[Key] = Child;
        }
    }
}
