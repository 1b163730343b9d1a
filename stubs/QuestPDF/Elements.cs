// Stand-in for the QuestPDF package: its layout engine, kept simple. Each element measures itself
// for a given width (Layout) and can be split into slices stacked down the page (Slices); columns,
// tables and padding split between their items or rows, everything else stays in one piece.
// Text is measured and drawn with PDFsharp, with fonts found on the machine (FontResolver).
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements
{
    /// <summary>Draws a laid-out element at x, y into the width and height it is given.</summary>
    internal delegate void Painter(XGraphics graphics, double x, double y, double width, double height);

    internal sealed class Block
    {
        public static readonly Block Empty = new Block(0, 0, (g, x, y, w, h) => { });

        public Block(double width, double height, Painter draw)
        {
            Width = width;
            Height = height;
            Draw = draw;
        }

        /// <summary>Width the content needs (at most the width it was laid out for).</summary>
        public double Width { get; }
        public double Height { get; }
        public Painter Draw { get; }
    }

    /// <summary>A piece of content that stays whole on one page.</summary>
    internal sealed class Slice
    {
        public Block Block;
        /// <summary>Start a new page here.</summary>
        public bool PageBreak;
        /// <summary>For a table row: the header to repeat when the row starts a new page.</summary>
        public Slice Header;

        public Slice Shift(double dx, double top, double bottom) => new Slice
        {
            PageBreak = PageBreak,
            Header = Header?.Shift(dx, 0, 0),
            Block = new Block(Block.Width + dx, Block.Height + top + bottom,
                (g, x, y, w, h) => Block.Draw(g, x + dx, y + top, w - dx, h - top - bottom))
        };
    }

    internal sealed class LayoutContext
    {
        public LayoutContext(XGraphics measure, TextStyle style)
        {
            Measure = measure;
            Style = style;
        }

        public XGraphics Measure { get; }
        /// <summary>The text style in force, every setting filled in.</summary>
        public TextStyle Style { get; private set; }
        public int PageNumber { get; private set; }
        public int TotalPages { get; private set; }

        public LayoutContext WithStyle(TextStyle overrides)
        {
            var copy = (LayoutContext)MemberwiseClone();
            copy.Style = overrides.Over(Style);
            return copy;
        }

        public LayoutContext ForPage(int number, int total)
        {
            var copy = (LayoutContext)MemberwiseClone();
            copy.PageNumber = number;
            copy.TotalPages = total;
            return copy;
        }
    }

    internal abstract class Element
    {
        public abstract Block Layout(LayoutContext context, double width);

        public virtual IEnumerable<Slice> Slices(LayoutContext context, double width)
        {
            yield return new Slice { Block = Layout(context, width) };
        }

        protected static XColor ToColor(string hex)
        {
            uint value = Convert.ToUInt32(hex.TrimStart('#'), 16);
            if (hex.Length <= 7)
                value |= 0xFF000000;
            return XColor.FromArgb((int)(value >> 24), (int)(value >> 16) & 0xFF, (int)(value >> 8) & 0xFF, (int)value & 0xFF);
        }

        /// <summary>Stacks slices one under another into a single block.</summary>
        protected static Block Stack(IEnumerable<Slice> slices, double width)
        {
            var blocks = slices.Where(s => !s.PageBreak).Select(s => s.Block).ToList();
            return new Block(blocks.Count == 0 ? 0 : blocks.Max(b => b.Width), blocks.Sum(b => b.Height), (g, x, y, w, h) =>
            {
                foreach (var b in blocks)
                {
                    b.Draw(g, x, y, w, b.Height);
                    y += b.Height;
                }
            });
        }
    }

    /// <summary>A slot holding one child element; the base of the decorating elements.</summary>
    internal class ContainerElement : Element, IContainer
    {
        public Element Child;

        public override Block Layout(LayoutContext context, double width) => Child?.Layout(context, width) ?? Block.Empty;

        public override IEnumerable<Slice> Slices(LayoutContext context, double width) =>
            Child?.Slices(context, width) ?? base.Slices(context, width);
    }

    internal sealed class PaddingElement : ContainerElement
    {
        public double Top, Bottom, Left, Right;

        public override Block Layout(LayoutContext context, double width) =>
            Stack(Slices(context, width), width);

        public override IEnumerable<Slice> Slices(LayoutContext context, double width)
        {
            double inner = Math.Max(0, width - Left - Right);
            var slices = (Child?.Slices(context, inner) ?? new[] { new Slice { Block = Block.Empty } }).ToList();
            for (int i = 0; i < slices.Count; i++)
            {
                // Top padding goes only above the first slice and bottom padding only below the
                // last, so content split over pages gets no padding at the break, unlike QuestPDF,
                // which pads the part on each page.
                var s = slices[i].Shift(Left, i == 0 ? Top : 0, i == slices.Count - 1 ? Bottom : 0);
                // The right padding counts in the width the content needs.
                yield return new Slice { PageBreak = s.PageBreak, Header = s.Header, Block = new Block(s.Block.Width + Right, s.Block.Height, s.Block.Draw) };
            }
        }
    }

    internal sealed class BorderElement : ContainerElement
    {
        public double Top, Bottom;
        public string Color = "#000000";

        public override Block Layout(LayoutContext context, double width)
        {
            var content = base.Layout(context, width);
            return new Block(width, content.Height, (g, x, y, w, h) =>
            {
                content.Draw(g, x, y, w, h);
                if (Top > 0)
                    g.DrawLine(new XPen(ToColor(Color), Top), x, y + Top / 2, x + w, y + Top / 2);
                if (Bottom > 0)
                    g.DrawLine(new XPen(ToColor(Color), Bottom), x, y + h - Bottom / 2, x + w, y + h - Bottom / 2);
            });
        }

        public override IEnumerable<Slice> Slices(LayoutContext context, double width)
        {
            yield return new Slice { Block = Layout(context, width) };
        }
    }

    internal sealed class BackgroundElement : ContainerElement
    {
        public string Color;

        public override Block Layout(LayoutContext context, double width)
        {
            var content = base.Layout(context, width);
            return new Block(width, content.Height, (g, x, y, w, h) =>
            {
                g.DrawRectangle(new XSolidBrush(ToColor(Color)), x, y, w, h);
                content.Draw(g, x, y, w, h);
            });
        }

        public override IEnumerable<Slice> Slices(LayoutContext context, double width)
        {
            yield return new Slice { Block = Layout(context, width) };
        }
    }

    internal sealed class AlignCenterElement : ContainerElement
    {
        public override Block Layout(LayoutContext context, double width)
        {
            var content = base.Layout(context, width);
            return new Block(width, content.Height, (g, x, y, w, h) => content.Draw(g, x + (w - content.Width) / 2, y, content.Width, h));
        }

        public override IEnumerable<Slice> Slices(LayoutContext context, double width)
        {
            yield return new Slice { Block = Layout(context, width) };
        }
    }

    internal sealed class DefaultTextStyleElement : ContainerElement
    {
        public TextStyle Style;

        public override Block Layout(LayoutContext context, double width) => base.Layout(context.WithStyle(Style), width);

        public override IEnumerable<Slice> Slices(LayoutContext context, double width) => base.Slices(context.WithStyle(Style), width);
    }

    internal sealed class PageBreakElement : Element
    {
        public override Block Layout(LayoutContext context, double width) => Block.Empty;

        public override IEnumerable<Slice> Slices(LayoutContext context, double width)
        {
            yield return new Slice { Block = Block.Empty, PageBreak = true };
        }
    }

    internal sealed class ColumnElement : Element
    {
        public readonly List<ContainerElement> Items = new List<ContainerElement>();

        public override Block Layout(LayoutContext context, double width) => Stack(Slices(context, width), width);

        public override IEnumerable<Slice> Slices(LayoutContext context, double width) =>
            Items.SelectMany(item => item.Slices(context, width));
    }

    internal sealed class RowElement : Element
    {
        public readonly List<(float Size, ContainerElement Item)> Items = new List<(float, ContainerElement)>();

        public override Block Layout(LayoutContext context, double width)
        {
            float total = Items.Sum(i => i.Size);
            var parts = Items.Select(i => (Width: width * i.Size / total, Block: i.Item.Layout(context, width * i.Size / total))).ToList();
            return new Block(width, parts.Count == 0 ? 0 : parts.Max(p => p.Block.Height), (g, x, y, w, h) =>
            {
                foreach (var p in parts)
                {
                    p.Block.Draw(g, x, y, p.Width, h);
                    x += p.Width;
                }
            });
        }
    }

    internal sealed class TableElement : Element
    {
        public readonly List<(bool Constant, float Size)> Columns = new List<(bool, float)>();
        public readonly List<ContainerElement> HeaderCells = new List<ContainerElement>();
        public readonly List<ContainerElement> Cells = new List<ContainerElement>();

        public override Block Layout(LayoutContext context, double width) => Stack(Slices(context, width), width);

        public override IEnumerable<Slice> Slices(LayoutContext context, double width)
        {
            // Constant columns take their width; relative ones share what is left.
            double fixedWidth = Columns.Where(c => c.Constant).Sum(c => c.Size);
            double relative = Columns.Where(c => !c.Constant).Sum(c => c.Size);
            var widths = Columns.Select(c => c.Constant ? c.Size : Math.Max(0, width - fixedWidth) * c.Size / relative).ToList();

            Slice header = HeaderCells.Count == 0 ? null : new Slice { Block = RowBlock(context, HeaderCells, widths, width) };
            if (header != null)
                yield return header;

            // Cells fill the rows left to right, one row per column count.
            for (int start = 0; start < Cells.Count; start += widths.Count)
                yield return new Slice { Header = header, Block = RowBlock(context, Cells.Skip(start).Take(widths.Count).ToList(), widths, width) };
        }

        private static Block RowBlock(LayoutContext context, List<ContainerElement> cells, List<double> widths, double width)
        {
            var blocks = cells.Select((c, i) => c.Layout(context, widths[i])).ToList();
            double height = blocks.Count == 0 ? 0 : blocks.Max(b => b.Height);
            // Every cell of a row is drawn to the row's full height.
            return new Block(width, height, (g, x, y, w, h) =>
            {
                for (int i = 0; i < blocks.Count; i++)
                {
                    blocks[i].Draw(g, x, y, widths[i], height);
                    x += widths[i];
                }
            });
        }
    }

    internal sealed class TextRun
    {
        public string Text;
        /// <summary>Text known only when the page is drawn (page numbers).</summary>
        public Func<LayoutContext, string> Dynamic;
        public TextStyle Style = TextStyle.Empty;
    }

    /// <summary>A paragraph of styled runs, wrapped at spaces and at line breaks in the text.</summary>
    internal sealed class TextElement : Element
    {
        public readonly List<TextRun> Runs = new List<TextRun>();

        private sealed class Piece
        {
            public string Text;
            public XFont Font;
            public XBrush Brush;
            public double X, Width;
        }

        private sealed class Line
        {
            public readonly List<Piece> Pieces = new List<Piece>();
            public double Ascent, Height, Width;
        }

        public override Block Layout(LayoutContext context, double width)
        {
            var lines = new List<Line> { new Line() };
            double x = 0;
            foreach (var run in Runs)
            {
                var style = run.Style.Over(context.Style);
                var font = FontResolver.GetFont(style);
                var brush = new XSolidBrush(ToColor(style.Color));
                string text = run.Dynamic?.Invoke(context) ?? run.Text;
                NoteFont(lines.Last(), font);

                foreach (Match token in Regex.Matches(text.Replace("\r\n", "\n"), @"\n|[^\S\n]+|\S+[^\S\n]*"))
                {
                    if (token.Value == "\n")
                    {
                        lines.Add(new Line());
                        NoteFont(lines.Last(), font);
                        x = 0;
                        continue;
                    }
                    double tokenWidth = context.Measure.MeasureString(token.Value, font).Width;
                    string word = token.Value.TrimEnd();
                    double wordWidth = word.Length == 0 ? 0 : context.Measure.MeasureString(word, font).Width;
                    var line = lines.Last();
                    if (x + wordWidth > width && line.Pieces.Count > 0)
                    {
                        line = new Line();
                        lines.Add(line);
                        NoteFont(line, font);
                        x = 0;
                        if (word.Length == 0)
                            continue;       // spaces at a wrap are dropped
                    }
                    line.Pieces.Add(new Piece { Text = token.Value, Font = font, Brush = brush, X = x, Width = tokenWidth });
                    line.Width = x + wordWidth;
                    x += tokenWidth;
                }
            }

            double height = lines.Sum(l => l.Height);
            return new Block(Math.Min(width, lines.Max(l => l.Width)), height, (g, left, top, w, h) =>
            {
                double y = top;
                foreach (var line in lines)
                {
                    foreach (var p in line.Pieces)
                        g.DrawString(p.Text, p.Font, p.Brush, left + p.X, y + line.Ascent);
                    y += line.Height;
                }
            });
        }

        private static void NoteFont(Line line, XFont font)
        {
            double unit = font.Size / font.Metrics.UnitsPerEm;
            line.Ascent = Math.Max(line.Ascent, font.Metrics.Ascent * unit);
            line.Height = Math.Max(line.Height, font.GetHeight());
        }
    }

    internal sealed class ImageElement : Element
    {
        public byte[] Data;

        /// <summary>The image fills the width, its height following its proportions.</summary>
        public override Block Layout(LayoutContext context, double width)
        {
            int pixelWidth, pixelHeight;
            using (var probe = XImage.FromStream(new MemoryStream(Data)))
            {
                pixelWidth = probe.PixelWidth;
                pixelHeight = probe.PixelHeight;
            }
            double height = width * pixelHeight / pixelWidth;
            return new Block(width, height, (g, x, y, w, h) =>
            {
                using var image = XImage.FromStream(new MemoryStream(Data));
                g.DrawImage(image, x, y, width, height);
            });
        }
    }

    internal sealed class LineElement : Element
    {
        public double Thickness;
        public string Color = "#000000";

        public override Block Layout(LayoutContext context, double width) =>
            new Block(width, Thickness, (g, x, y, w, h) => g.DrawLine(new XPen(ToColor(Color), Thickness), x, y + Thickness / 2, x + w, y + Thickness / 2));
    }

    /// <summary>
    /// Gives PDFsharp the font files: every family maps to one sans-serif face found on the machine
    /// (Arial where present, else Liberation Sans, else DejaVu Sans), bold and italic from its siblings.
    /// </summary>
    internal sealed class FontResolver : IFontResolver
    {
        private static readonly string[][] Faces =
        {
            new[] { "arial.ttf", "LiberationSans-Regular.ttf", "DejaVuSans.ttf" },
            new[] { "arialbd.ttf", "LiberationSans-Bold.ttf", "DejaVuSans-Bold.ttf" },
            new[] { "ariali.ttf", "LiberationSans-Italic.ttf", "DejaVuSans-Oblique.ttf" },
            new[] { "arialbi.ttf", "LiberationSans-BoldItalic.ttf", "DejaVuSans-BoldOblique.ttf" }
        };

        private static readonly object Sync = new object();
        private static Dictionary<string, string> _files;
        private static readonly Dictionary<(string, bool, bool, float), XFont> Fonts = new Dictionary<(string, bool, bool, float), XFont>();

        public static void Register()
        {
            lock (Sync)
            {
                if (_files != null)
                    return;
                _files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string[] folders =
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
                    "/usr/share/fonts", "/usr/local/share/fonts"
                };
                foreach (var folder in folders.Where(f => f.Length > 0 && Directory.Exists(f)))
                    foreach (var file in Directory.GetFiles(folder, "*.ttf", SearchOption.AllDirectories))
                        if (!_files.ContainsKey(Path.GetFileName(file)))
                            _files[Path.GetFileName(file)] = file;
                GlobalFontSettings.FontResolver = new FontResolver();
            }
        }

        public static XFont GetFont(TextStyle style)
        {
            var key = (style.Family ?? "Arial", style.Bold == true, style.Italic == true, style.Size ?? 12);
            lock (Sync)
            {
                if (!Fonts.TryGetValue(key, out var font))
                {
                    var fontStyle = (key.Item2 ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (key.Item3 ? XFontStyleEx.Italic : XFontStyleEx.Regular);
                    Fonts[key] = font = new XFont(key.Item1, key.Item4, fontStyle);
                }
                return font;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            int index = (bold ? 1 : 0) + (italic ? 2 : 0);
            // Prefer the same family for every face so that bold and regular match.
            for (int family = 0; family < Faces[0].Length; family++)
            {
                if (!_files.ContainsKey(Faces[0][family]))
                    continue;
                if (_files.ContainsKey(Faces[index][family]))
                    return new FontResolverInfo(Faces[index][family]);
                return new FontResolverInfo(Faces[0][family], bold, italic);
            }
            throw new FileNotFoundException("No sans-serif TrueType font found (Arial, Liberation Sans or DejaVu Sans); install e.g. fonts-dejavu-core.");
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(_files[faceName]);
    }
}
