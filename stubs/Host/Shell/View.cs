// Stand-in for the Visual Studio shell class View (Microsoft.VisualStudio.Shell.ViewManager, not
// the product's code): a docked window, reached from a DTE window's DockViewElement.
using System.Windows;

namespace Microsoft.VisualStudio.PlatformUI.Shell
{
    /// <summary>
    /// A docked window of the shell.
    /// </summary>
    public class View : DependencyObject
    {
        /// <summary>
        /// Gets the content of the window.
        /// </summary>
        public object Content { get; }
    }
}
