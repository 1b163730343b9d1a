// Stand-in for the QuestPDF package (namespace QuestPDF.Helpers): page sizes and the Material colour
// palette entries that UI/Helpers/SetupSheetGenerator.cs names.
namespace QuestPDF.Helpers
{
    /// <summary>A page size in points (1/72 inch).</summary>
    public class PageSize
    {
        /// <summary>
        /// The constructor, Width and Height are internal in this stub, whereas QuestPDF makes them
        /// public and its constructor also takes a unit.
        /// </summary>
        internal PageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        internal float Width { get; }
        internal float Height { get; }
    }

    public static class PageSizes
    {
        public static PageSize A4 => new PageSize(595.4f, 842f);
    }

    /// <summary>Colours as hex strings, "#RRGGBB".</summary>
    public static class Colors
    {
        public const string White = "#FFFFFF";
        public const string Black = "#000000";

        public static class Grey
        {
            public const string Lighten4 = "#F5F5F5";
            public const string Lighten2 = "#E0E0E0";
            public const string Medium = "#9E9E9E";
            public const string Darken2 = "#616161";
        }

        public static class Blue
        {
            public const string Medium = "#2196F3";
            public const string Darken2 = "#1976D2";
            public const string Darken3 = "#1565C0";
        }

        public static class Red
        {
            public const string Medium = "#F44336";
        }

        public static class Orange
        {
            public const string Medium = "#FF9800";
        }

        public static class Green
        {
            public const string Darken2 = "#388E3C";
        }
    }
}
