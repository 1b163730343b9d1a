// Stand-in for the QuestPDF package (namespace QuestPDF.Fluent): the document, page and descriptor
// types and the container methods that UI/Helpers/SetupSheetGenerator.cs calls. The layout itself is
// done by the elements in Elements.cs; Document.GeneratePdf writes the pages through PDFsharp.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Elements;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public class Document
    {
        private readonly List<PageDescriptor> _pages = new List<PageDescriptor>();

        private Document() { }

        public static Document Create(Action<IDocumentContainer> handler)
        {
            var document = new Document();
            handler(new DocumentContainer(document._pages));
            return document;
        }

        /// <summary>Lays out every page set, splits its content over as many pages as it needs and saves the PDF.</summary>
        public void GeneratePdf(string filePath)
        {
            FontResolver.Register();
            var measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards, new PdfSharp.Events.RenderEvents());

            // First split all content into pages, so that the footers know the total page count.
            var laidOut = new List<(PageDescriptor Page, LayoutContext Context, List<(Slice Slice, double Y)> Items)>();
            foreach (var page in _pages)
            {
                var context = new LayoutContext(measure, (page.Style ?? TextStyle.Empty).Over(TextStyle.Base));
                double width = page.PageSize.Width - 2 * page.MarginPoints;
                double footerHeight = page.FooterSlot.Layout(context, width).Height;
                double available = page.PageSize.Height - 2 * page.MarginPoints - footerHeight;

                var items = new List<(Slice, double)>();
                double y = 0;
                foreach (var slice in page.ContentSlot.Slices(context, width))
                {
                    // A slice taller than the whole available height is still put on a page of its
                    // own and runs past the footer area; QuestPDF instead stops with a layout
                    // exception when content can never fit.
                    bool full = y + slice.Block.Height > available && items.Count > 0;
                    if ((slice.PageBreak && items.Count > 0) || full)
                    {
                        laidOut.Add((page, context, items));
                        items = new List<(Slice, double)>();
                        y = 0;
                    }
                    if (slice.PageBreak)
                        continue;
                    // A table continued on a new page repeats its header first.
                    if (full && slice.Header != null)
                    {
                        items.Add((slice.Header, y));
                        y += slice.Header.Block.Height;
                    }
                    items.Add((slice, y));
                    y += slice.Block.Height;
                }
                laidOut.Add((page, context, items));
            }

            using var pdf = new PdfDocument();
            for (int i = 0; i < laidOut.Count; i++)
            {
                var (page, context, items) = laidOut[i];
                var pdfPage = pdf.AddPage();
                pdfPage.Width = XUnit.FromPoint(page.PageSize.Width);
                pdfPage.Height = XUnit.FromPoint(page.PageSize.Height);
                using var graphics = XGraphics.FromPdfPage(pdfPage);

                double margin = page.MarginPoints;
                double width = page.PageSize.Width - 2 * margin;
                foreach (var (slice, y) in items)
                    slice.Block.Draw(graphics, margin, margin + y, width, slice.Block.Height);

                var footer = page.FooterSlot.Layout(context.ForPage(i + 1, laidOut.Count), width);
                footer.Draw(graphics, margin, page.PageSize.Height - margin - footer.Height, width, footer.Height);
            }
            pdf.Save(filePath);
        }

        private sealed class DocumentContainer : IDocumentContainer
        {
            private readonly List<PageDescriptor> _pages;
            public DocumentContainer(List<PageDescriptor> pages) => _pages = pages;

            public void Page(Action<PageDescriptor> handler)
            {
                var page = new PageDescriptor();
                handler(page);
                _pages.Add(page);
            }
        }
    }

    public class PageDescriptor
    {
        internal double MarginPoints;
        internal PageSize PageSize = PageSizes.A4;
        internal TextStyle Style;
        internal readonly ContainerElement ContentSlot = new ContainerElement();
        internal readonly ContainerElement FooterSlot = new ContainerElement();

        /// <summary>
        /// The unit argument is ignored and the value is always converted as centimetres, unlike
        /// QuestPDF, which converts from whichever unit is passed.
        /// </summary>
        public void Margin(float value, Unit unit)
        {
            // Unit.Centimetre: 1 cm = 72 / 2.54 points.
            MarginPoints = value * 72.0 / 2.54;
        }

        public void Size(PageSize pageSize) => PageSize = pageSize;

        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => Style = handler(TextStyle.Empty);

        public IContainer Content() => ContentSlot;

        public IContainer Footer() => FooterSlot;
    }

    public class ColumnDescriptor
    {
        internal readonly ColumnElement Column = new ColumnElement();

        public IContainer Item()
        {
            var item = new ContainerElement();
            Column.Items.Add(item);
            return item;
        }
    }

    public class RowDescriptor
    {
        internal readonly RowElement Row = new RowElement();

        public IContainer RelativeItem(float size = 1)
        {
            var item = new ContainerElement();
            Row.Items.Add((size, item));
            return item;
        }
    }

    public class TableDescriptor
    {
        internal readonly TableElement Table = new TableElement();

        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(new TableColumnsDefinitionDescriptor(Table));

        public void Header(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor(Table.HeaderCells));

        public IContainer Cell()
        {
            var cell = new ContainerElement();
            Table.Cells.Add(cell);
            return cell;
        }
    }

    public class TableColumnsDefinitionDescriptor
    {
        private readonly TableElement _table;
        internal TableColumnsDefinitionDescriptor(TableElement table) => _table = table;

        public void ConstantColumn(float width) => _table.Columns.Add((true, width));

        public void RelativeColumn(float width = 1) => _table.Columns.Add((false, width));
    }

    public class TableCellDescriptor
    {
        private readonly List<ContainerElement> _cells;
        internal TableCellDescriptor(List<ContainerElement> cells) => _cells = cells;

        public IContainer Cell()
        {
            var cell = new ContainerElement();
            _cells.Add(cell);
            return cell;
        }
    }

    public class TextDescriptor
    {
        internal readonly TextElement Text = new TextElement();

        public TextSpanDescriptor Span(string text) => Add(new TextRun { Text = text ?? "" });

        public TextSpanDescriptor CurrentPageNumber() => Add(new TextRun { Dynamic = c => c.PageNumber.ToString() });

        public TextSpanDescriptor TotalPages() => Add(new TextRun { Dynamic = c => c.TotalPages.ToString() });

        private TextSpanDescriptor Add(TextRun run)
        {
            Text.Runs.Add(run);
            return new TextSpanDescriptor(run);
        }
    }

    /// <summary>Changes the style of one run of text; each call returns the same descriptor.</summary>
    public class TextSpanDescriptor
    {
        private readonly TextRun _run;
        internal TextSpanDescriptor(TextRun run) => _run = run;

        public TextSpanDescriptor FontSize(float value) => Change(s => s.Size = value);
        public TextSpanDescriptor FontColor(string color) => Change(s => s.Color = color);
        public TextSpanDescriptor Bold() => Change(s => s.Bold = true);
        /// <summary>
        /// SemiBold gives full bold here, since the style only has a bold flag, unlike QuestPDF,
        /// which sets the semibold weight.
        /// </summary>
        public TextSpanDescriptor SemiBold() => Change(s => s.Bold = true);
        public TextSpanDescriptor Italic() => Change(s => s.Italic = true);

        private TextSpanDescriptor Change(Action<TextStyle> change)
        {
            _run.Style = _run.Style.With(change);
            return this;
        }
    }

    /// <summary>A paragraph of one run, made by IContainer.Text(string).</summary>
    public class TextBlockDescriptor : TextSpanDescriptor
    {
        internal TextBlockDescriptor(TextRun run) : base(run) { }
    }

    public class ImageDescriptor
    {
        internal ImageDescriptor() { }

        /// <summary>The image is scaled to the available width, keeping its proportions (the only mode here).</summary>
        public ImageDescriptor FitWidth() => this;
    }

    public class LineDescriptor
    {
        private readonly LineElement _line;
        internal LineDescriptor(LineElement line) => _line = line;

        public LineDescriptor LineColor(string color)
        {
            _line.Color = color;
            return this;
        }
    }

    public static class ElementExtensions
    {
        private static T Put<T>(IContainer container, T element) where T : Element
        {
            ((ContainerElement)container).Child = element;
            return element;
        }

        // Consecutive padding calls, and a border followed by its colour, change the same element.
        private static PaddingElement Pad(IContainer container) => container as PaddingElement ?? Put(container, new PaddingElement());
        private static BorderElement Border(IContainer container) => container as BorderElement ?? Put(container, new BorderElement());

        public static IContainer Padding(this IContainer container, float value)
        {
            var p = Pad(container);
            p.Top = p.Bottom = p.Left = p.Right = value;
            return p;
        }

        public static IContainer PaddingVertical(this IContainer container, float value)
        {
            var p = Pad(container);
            p.Top = p.Bottom = value;
            return p;
        }

        public static IContainer PaddingHorizontal(this IContainer container, float value)
        {
            var p = Pad(container);
            p.Left = p.Right = value;
            return p;
        }

        public static IContainer PaddingTop(this IContainer container, float value)
        {
            var p = Pad(container);
            p.Top = value;
            return p;
        }

        public static IContainer PaddingBottom(this IContainer container, float value)
        {
            var p = Pad(container);
            p.Bottom = value;
            return p;
        }

        public static IContainer BorderTop(this IContainer container, float value)
        {
            var b = Border(container);
            b.Top = value;
            return b;
        }

        public static IContainer BorderBottom(this IContainer container, float value)
        {
            var b = Border(container);
            b.Bottom = value;
            return b;
        }

        public static IContainer BorderColor(this IContainer container, string color)
        {
            var b = Border(container);
            b.Color = color;
            return b;
        }

        public static IContainer Background(this IContainer container, string color) => Put(container, new BackgroundElement { Color = color });

        public static IContainer AlignCenter(this IContainer container) => Put(container, new AlignCenterElement());

        public static IContainer DefaultTextStyle(this IContainer container, Func<TextStyle, TextStyle> handler) =>
            Put(container, new DefaultTextStyleElement { Style = handler(TextStyle.Empty) });

        public static IContainer Element(this IContainer container, Func<IContainer, IContainer> handler) => handler(container);

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var descriptor = new ColumnDescriptor();
            handler(descriptor);
            Put(container, descriptor.Column);
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var descriptor = new RowDescriptor();
            handler(descriptor);
            Put(container, descriptor.Row);
        }

        public static void Table(this IContainer container, Action<TableDescriptor> handler)
        {
            var descriptor = new TableDescriptor();
            handler(descriptor);
            Put(container, descriptor.Table);
        }

        public static TextBlockDescriptor Text(this IContainer container, string text)
        {
            var element = Put(container, new TextElement());
            var run = new TextRun { Text = text ?? "" };
            element.Runs.Add(run);
            return new TextBlockDescriptor(run);
        }

        public static void Text(this IContainer container, Action<TextDescriptor> handler)
        {
            var descriptor = new TextDescriptor();
            handler(descriptor);
            Put(container, descriptor.Text);
        }

        public static ImageDescriptor Image(this IContainer container, byte[] imageData)
        {
            Put(container, new ImageElement { Data = imageData });
            return new ImageDescriptor();
        }

        public static LineDescriptor LineHorizontal(this IContainer container, float thickness)
        {
            return new LineDescriptor(Put(container, new LineElement { Thickness = thickness }));
        }

        public static void PageBreak(this IContainer container) => Put(container, new PageBreakElement());
    }
}
