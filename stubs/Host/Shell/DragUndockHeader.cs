// Stand-in for the Visual Studio shell class DragUndockHeader (not the product's code): the header
// of a tab, which draws its title.
using System.Windows.Controls;

namespace Microsoft.VisualStudio.PlatformUI.Shell.Controls
{
    /// <summary>
    /// The header of a tab.
    /// </summary>
    public class DragUndockHeader : ContentControl
    {
    }
}
