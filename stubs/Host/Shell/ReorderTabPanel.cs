// Stand-in for the Visual Studio shell class ReorderTabPanel (not the product's code): the panel
// that holds the tabs of the document well.
using System.Windows.Controls;

namespace Microsoft.VisualStudio.PlatformUI.Shell.Controls
{
    /// <summary>
    /// The tab strip of the document well.
    /// </summary>
    public class ReorderTabPanel : StackPanel
    {
    }
}
