// Stand-in for the SSMS 2012 host class ScriptFactory (not the product's code): the host sets the
// connection of the active query window, the add-in reads it.
namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    /// <summary>
    /// The host's script factory.
    /// </summary>
    public class ScriptFactory : IScriptFactory
    {
        /// <summary>
        /// Gets or sets the connection of the active query window.
        /// </summary>
        public CurrentlyActiveWndConnectionInfo CurrentlyActiveWndConnectionInfo { get; set; }
    }
}
