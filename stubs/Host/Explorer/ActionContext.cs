// Stand-in for the SSMS 2012 host class behind ContextService.ActionContext (not the product's
// code): the host sets CurrentContext when the Object Explorer selection changes.
using System;

namespace Microsoft.SqlServer.Management.SqlStudio.Explorer
{
    /// <summary>
    /// The action context of the host.
    /// </summary>
    public class ActionContext
    {
        private object _currentContext = null;

        /// <summary>
        /// Occurs when the current context changes.
        /// </summary>
        public event EventHandler CurrentContextChanged;

        /// <summary>
        /// Gets or sets the current context; setting it raises CurrentContextChanged.
        /// </summary>
        public object CurrentContext
        {
            get { return _currentContext; }
            set
            {
                _currentContext = value;
                if (CurrentContextChanged != null)
                {
                    CurrentContextChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
