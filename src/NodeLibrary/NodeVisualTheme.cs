/*
 * Supplies every color and brush the node editor draws with, picked by one global Mode switch.
 * Each property is an expression body, so it re-reads Mode on every access; after Mode changes,
 * the next paint gets the new palette without any cache to reset. Nothing here raises an event, so
 * callers must repaint on their own. The properties are independent and can be read in any order.
 */
using System.Drawing;

namespace EVLAZA.NodeLibrary
{
    public static class NodeVisualTheme
    {
        public static NodeVisualThemeMode Mode { get; set; }

        /// <summary>
        /// Only the Light member counts as light; any other Mode value, including an undefined one
        /// cast into the enum, falls to the second branch of every property below.
        /// </summary>
        public static bool IsLight => Mode == NodeVisualThemeMode.Light;

        public static Color CanvasBack => IsLight
            ? Color.FromArgb(245, 247, 250)
            : Color.Black;

        /// <summary>
        /// The four-argument FromArgb takes alpha first, so the light dot is drawn at 90 of 255
        /// (about 35 percent opacity) over CanvasBack. The dark dot uses 40 of 255.
        /// </summary>
        public static Color GridDot => IsLight
            ? Color.FromArgb(90, 138, 151, 168)
            : Color.FromArgb(40, 200, 200, 200);

        public static Color NodeHeaderBack => IsLight
            ? Color.FromArgb(232, 237, 242)
            : Color.Black;

        public static Color NodeBodyBack => IsLight
            ? Color.FromArgb(252, 253, 255)
            : Color.FromArgb(28, 28, 28);

        public static Color NodeBorder => IsLight
            ? Color.FromArgb(84, 96, 110)
            : Color.White;

        public static Color NodeText => IsLight
            ? Color.FromArgb(24, 30, 38)
            : Color.White;

        /// <summary>
        /// The same in both modes, so a selected header must get a background that black text can
        /// be read against in either palette.
        /// </summary>
        public static Color SelectedHeaderText => Color.Black;

        public static Color SelectionGlow => IsLight
            ? Color.FromArgb(90, 96, 112)
            : Color.White;

        public static Color ContextBack => IsLight
            ? Color.FromArgb(224, 230, 237)
            : Color.Black;

        public static Color ContextText => IsLight
            ? Color.FromArgb(24, 30, 38)
            : Color.White;

        public static Color PopOutBack => IsLight
            ? Color.FromArgb(252, 253, 255)
            : Color.Black;

        public static Color ConnectionShadow => IsLight
            ? Color.FromArgb(80, 255, 255, 255)
            : Color.FromArgb(60, 0, 0, 0);

        public static Color DragConnection => IsLight
            ? Color.FromArgb(70, 84, 102)
            : Color.White;

        /// <summary>
        /// This overload keeps the named color's RGB and replaces only its alpha, giving RoyalBlue
        /// at 55 of 255 or CornflowerBlue at 50 of 255.
        /// </summary>
        public static Color SelectionFill => IsLight
            ? Color.FromArgb(55, Color.RoyalBlue)
            : Color.FromArgb(50, Color.CornflowerBlue);

        public static Color SelectionBorder => IsLight
            ? Color.FromArgb(25, 85, 180)
            : Color.DodgerBlue;

        public static Color GroupLabelText => IsLight
            ? Color.FromArgb(24, 30, 38)
            : Color.White;

        public static Color GroupBorder => IsLight
            ? Color.FromArgb(130, 56, 116, 180)
            : Color.FromArgb(100, 70, 130, 180);

        public static Color GroupSelectedBorder => IsLight
            ? Color.FromArgb(210, 190, 52, 52)
            : Color.FromArgb(200, 255, 80, 80);

        public static Color GroupTitleSelected => IsLight
            ? Color.FromArgb(210, 214, 230, 245)
            : Color.FromArgb(180, 230, 230, 250);

        public static Color GroupTitleUnselected => IsLight
            ? Color.FromArgb(165, 224, 232, 242)
            : Color.FromArgb(80, 230, 230, 250);

        public static Color GroupFillSelected => IsLight
            ? Color.FromArgb(45, 56, 116, 180)
            : Color.FromArgb(40, 70, 130, 180);

        public static Color MiniMapBack => IsLight
            ? Color.FromArgb(220, 238, 242, 247)
            : Color.FromArgb(200, 40, 40, 45);

        public static Color MiniMapBorder => IsLight
            ? Color.FromArgb(130, 76, 90, 108)
            : Color.FromArgb(100, 255, 255, 255);

        public static Color MiniMapViewportFill => IsLight
            ? Color.FromArgb(60, 30, 90, 180)
            : Color.FromArgb(50, 255, 255, 255);

        public static Color MiniMapViewportBorder => IsLight
            ? Color.FromArgb(35, 74, 142)
            : Color.White;

        public static Color HintText => IsLight
            ? Color.FromArgb(130, 76, 86, 100)
            : Color.FromArgb(140, 140, 140);

        public static Color SocketHoverText => IsLight
            ? Color.FromArgb(0, 86, 190)
            : Color.DeepSkyBlue;

        public static Color SocketInputFill => IsLight
            ? Color.FromArgb(60, 70, 82)
            : Color.White;

        /// <summary>
        /// These return the shared instances from System.Drawing.Brushes, so callers must not
        /// dispose them. They are chosen separately, not built from NodeText, ContextText or
        /// SocketHoverText, so editing those colors leaves these brushes unchanged.
        /// </summary>
        public static Brush NodeTextBrush => IsLight
            ? Brushes.Black
            : Brushes.White;

        public static Brush ContextTextBrush => IsLight
            ? Brushes.Black
            : Brushes.White;

        public static Brush SocketHoverTextBrush => IsLight
            ? Brushes.Blue
            : Brushes.DeepSkyBlue;
    }
}
