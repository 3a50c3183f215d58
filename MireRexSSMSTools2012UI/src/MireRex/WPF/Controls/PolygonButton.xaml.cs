/*
 * Predefined shape choices for a polygon button, stored as bytes from zero.
 */
namespace MireRex.WPF.Controls
{
    public enum PolygonButtonPredefinedStyle : byte
    {
        Cross,
        Custom,
        TriangleDown,
        TriangleLeft,
        TriangleRight,
        TriangleUp
    }
}
