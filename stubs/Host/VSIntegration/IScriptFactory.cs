// Stand-in for the SSMS 2012 host interface IScriptFactory (not the product's code).
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    /// <summary>
    /// The host's script factory: it knows the connection of the active query window.
    /// </summary>
    public interface IScriptFactory
    {
        /// <summary>
        /// Gets the connection of the active query window.
        /// </summary>
        CurrentlyActiveWndConnectionInfo CurrentlyActiveWndConnectionInfo { get; }
    }
}
