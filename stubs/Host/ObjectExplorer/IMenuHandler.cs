// Stand-in for the SSMS 2012 host interface IMenuHandler (not the product's code): the service of
// a node that holds its context menu items.
namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The context menu service of an Object Explorer node.
    /// </summary>
    public interface IMenuHandler
    {
    }
}
