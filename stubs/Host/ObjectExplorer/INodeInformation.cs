// Stand-in for the SSMS 2012 host interface INodeInformation (not the product's code): a node of
// the Object Explorer tree, with its context, its connection and its services (GetService).
using System;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// A node of the Object Explorer tree.
    /// </summary>
    public interface INodeInformation : INodeContext, IServiceProvider
    {
    }
}
