// Stand-in for the Visual Studio shell class GroupControlTabItem (not the product's code): one tab
// of the document well, whose DataContext is its View.
using System.Windows.Controls;

namespace Microsoft.VisualStudio.PlatformUI.Shell.Controls
{
    /// <summary>
    /// A tab of the document well.
    /// </summary>
    public class GroupControlTabItem : TabItem
    {
    }
}
