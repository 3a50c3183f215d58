// Stand-in for the SSMS 2012 host class CurrentlyActiveWndConnectionInfo (not the product's code).
// The host makes it with the window's connection; here a test does.
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    /// <summary>
    /// The connection of the active query window.
    /// </summary>
    public class CurrentlyActiveWndConnectionInfo
    {
        /// <summary>
        /// Initializes a new instance with the connection of the active query window.
        /// </summary>
        /// <param name="UIConnectionInfo">The connection of the window.</param>
        public CurrentlyActiveWndConnectionInfo(UIConnectionInfo UIConnectionInfo)
        {
            this.UIConnectionInfo = UIConnectionInfo;
        }

        /// <summary>
        /// Gets the connection of the window.
        /// </summary>
        public UIConnectionInfo UIConnectionInfo { get; private set; }
    }
}
