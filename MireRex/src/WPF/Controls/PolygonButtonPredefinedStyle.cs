/*
 * Declares a byte-backed enum of six polygon button styles, numbered zero to five.
 */
using System.Windows;

namespace MireRex.WPF.Controls
{
    public enum PolygonButtonPredefinedStyle : byte
    {
        Cross = 0,
        Custom = 1,
        TriangleDown = 2,
        TriangleLeft = 3,
        TriangleRight = 4,
        TriangleUp = 5
    }
}
