// Stand-in for the SSMS 2012 host interface IContextService (not the product's code): the key
// under which the host serves its ContextService.
namespace Microsoft.SqlServer.Management
{
    /// <summary>
    /// The context service of the host.
    /// </summary>
    public interface IContextService
    {
    }
}
