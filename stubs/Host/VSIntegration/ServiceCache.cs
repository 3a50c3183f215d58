// Stand-in for the SSMS 2012 host type ServiceCache (not the product's code): SSMS fills it when it
// starts; here whoever hosts the add-in (SSMS's place, or a test) sets its properties.
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    /// <summary>
    /// Holds the services of the host, set by whoever hosts the add-in.
    /// </summary>
    public static class ServiceCache
    {
        /// <summary>
        /// Gets or sets the script factory of the host, which knows the active query window.
        /// </summary>
        public static IScriptFactory ScriptFactory { get; set; }

        /// <summary>
        /// Gets or sets the service provider of the host.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Gets or sets the shell's selection service, which knows the active document frame.
        /// </summary>
        public static IVsMonitorSelection VSMonitorSelection { get; set; }
    }
}
