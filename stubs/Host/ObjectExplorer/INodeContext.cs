// Stand-in for the SSMS 2012 host interface INodeContext (not the product's code).
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// Where an Object Explorer node stands and the connection it belongs to.
    /// </summary>
    public interface INodeContext
    {
        /// <summary>
        /// Gets the path of the node, e.g. Server[@Name='SRV']/Database[@Name='Shop'].
        /// </summary>
        string Context { get; }

        /// <summary>
        /// Gets the connection of the node's server.
        /// </summary>
        SqlOlapConnectionInfoBase Connection { get; }
    }
}
