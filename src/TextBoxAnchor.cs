/*
 * Five anchor points for a text box: four corners and center.
 */
using YCOM.Support;

namespace YCOM
{
    public enum TextBoxAnchor
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center,
    }
}
