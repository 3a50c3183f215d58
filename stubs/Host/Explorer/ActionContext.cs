// Stand-in for the SSMS 2012 host class behind ContextService.ActionContext (not the product's
// code): the host raises CurrentContextChanged when the Object Explorer selection changes.
using System;

namespace Microsoft.SqlServer.Management.SqlStudio.Explorer
{
    /// <summary>
    /// The action context of the host.
    /// </summary>
    public class ActionContext
    {
        /// <summary>
        /// Occurs when the current context changes.
        /// </summary>
        public event EventHandler CurrentContextChanged;
    }
}
