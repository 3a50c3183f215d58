// Stand-in for the Visual Studio shell class DockTarget (not the product's code): the border
// around a tab strip of the document well.
using System.Windows.Controls;

namespace Microsoft.VisualStudio.PlatformUI.Shell.Controls
{
    /// <summary>
    /// A dock target of the shell.
    /// </summary>
    public class DockTarget : Border
    {
    }
}
