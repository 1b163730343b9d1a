// Stand-in for the QuestPDF package (namespace QuestPDF.Infrastructure): containers, units, licence
// type and the text style that the fluent calls in UI/Helpers/SetupSheetGenerator.cs use.
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure
{
    public enum LicenseType
    {
        Community
    }

    public enum Unit
    {
        Centimetre
    }

    /// <summary>A slot in the layout that takes one element (see QuestPDF.Fluent.ElementExtensions).</summary>
    public interface IContainer
    {
    }

    /// <summary>The document being described: takes its pages.</summary>
    public interface IDocumentContainer
    {
        void Page(Action<PageDescriptor> handler);
    }

    /// <summary>
    /// Text settings; each method returns a copy with one setting changed. Settings left unset are
    /// taken from the surrounding default style.
    /// </summary>
    public sealed class TextStyle
    {
        internal float? Size;
        internal string Family;
        internal bool? Bold;
        internal bool? Italic;
        internal string Color;

        internal static readonly TextStyle Empty = new TextStyle();
        internal static readonly TextStyle Base = new TextStyle { Size = 12, Family = "Arial", Bold = false, Italic = false, Color = "#000000" };

        public TextStyle FontSize(float value) => With(s => s.Size = value);
        public TextStyle FontFamily(string value) => With(s => s.Family = value);
        public TextStyle SemiBold() => With(s => s.Bold = true);
        public TextStyle FontColor(string color) => With(s => s.Color = color);

        internal TextStyle With(Action<TextStyle> change)
        {
            var copy = (TextStyle)MemberwiseClone();
            change(copy);
            return copy;
        }

        /// <summary>This style's settings laid over those of <paramref name="parent"/>.</summary>
        internal TextStyle Over(TextStyle parent) => new TextStyle
        {
            Size = Size ?? parent.Size,
            Family = Family ?? parent.Family,
            Bold = Bold ?? parent.Bold,
            Italic = Italic ?? parent.Italic,
            Color = Color ?? parent.Color
        };
    }
}
