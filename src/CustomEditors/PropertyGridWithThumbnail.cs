/*
 * Shows a themed property panel: a header with a title and the selected object's name, then a
 * PropertyGrid above a transfer-function preview. The preview pane appears only when the selection
 * is a TransferFunction, or an analog input or 1D transfer function block holding one. It is
 * repainted whenever that function raises PropertyChanged. UpdateThumbnail is the single place
 * that resolves the function, moves the event subscription and shows or collapses the preview;
 * setting SelectedObject, choosing a grid item and editing a value all go through it. Pixel sizes
 * are written at 96 DPI and rescaled to DeviceDpi.
 */
using System.Drawing;
using System.Windows.Forms;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Themes;

namespace EVLAZA.CustomEditors;

public partial class PropertyGridWithThumbnail : UserControl
{
    private readonly TableLayoutPanel headerPanel;
    private readonly Label headerLabel;
    private readonly Label selectionLabel;
    private readonly SplitContainer splitContainer;
    private readonly PropertyGrid propertyGrid;
    private readonly Panel thumbnailPanel;
    private readonly Label thumbnailLabel;
    private readonly PictureBox thumbnailBox;
    /// <summary>
    /// The function currently subscribed to, kept so its handler can be removed before switching
    /// and on dispose.
    /// </summary>
    private TransferFunction? selectedTransferFunction;

    public PropertyGridWithThumbnail()
    {
        BackColor = VisualDesignerTheme.ShellBack;
        ForeColor = VisualDesignerTheme.Fore;

        headerPanel = new TableLayoutPanel
        {
            Dock = DockStyle.Top,
            BackColor = VisualDesignerTheme.PanelHeaderBack,
            ColumnCount = 2,
            Margin = Padding.Empty,
            Padding = Padding.Empty,
            RowCount = 1
        };
        // The first column holds the title at a fixed width, later rescaled by ApplyScaledMetrics;
        // the second takes the rest for the selection name.
        headerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 92F));
        headerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        headerPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

        headerLabel = new Label
        {
            AutoSize = false,
            Dock = DockStyle.Fill,
            Font = new Font(SystemFonts.MessageBoxFont, FontStyle.Bold),
            ForeColor = VisualDesignerTheme.Fore,
            Text = "Properties",
            TextAlign = ContentAlignment.MiddleLeft
        };
        selectionLabel = new Label
        {
            AutoEllipsis = true,
            AutoSize = false,
            Dock = DockStyle.Fill,
            ForeColor = VisualDesignerTheme.MutedFore,
            Text = "No selection",
            TextAlign = ContentAlignment.MiddleRight
        };
        headerPanel.Controls.Add(headerLabel, 0, 0);
        headerPanel.Controls.Add(selectionLabel, 1, 0);

        // Starts collapsed because nothing is selected yet. Fixing Panel2 keeps the preview height
        // steady while the grid absorbs resizes.
        splitContainer = new SplitContainer
        {
            BackColor = VisualDesignerTheme.Line,
            Dock = DockStyle.Fill,
            FixedPanel = FixedPanel.Panel2,
            Orientation = Orientation.Horizontal,
            Panel2Collapsed = true
        };
        propertyGrid = new PropertyGrid
        {
            Dock = DockStyle.Fill,
            HelpVisible = true,
            PropertySort = PropertySort.Alphabetical,
            ToolbarVisible = true
        };
        VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid);

        thumbnailPanel = new Panel
        {
            BackColor = VisualDesignerTheme.PanelBack,
            Dock = DockStyle.Fill
        };
        thumbnailLabel = new Label
        {
            AutoSize = false,
            BackColor = VisualDesignerTheme.PanelHeaderBack,
            Dock = DockStyle.Top,
            Font = new Font(SystemFonts.MessageBoxFont, FontStyle.Bold),
            ForeColor = VisualDesignerTheme.Fore,
            Text = "Transfer Function",
            TextAlign = ContentAlignment.MiddleLeft
        };
        thumbnailBox = new PictureBox
        {
            BackColor = VisualDesignerTheme.ShellBack,
            Dock = DockStyle.Fill
        };

        splitContainer.Panel1.Controls.Add(propertyGrid);
        thumbnailPanel.Controls.Add(thumbnailBox);
        thumbnailPanel.Controls.Add(thumbnailLabel);
        splitContainer.Panel2.Controls.Add(thumbnailPanel);

        // Docked controls are laid out from the last added first, so the header added last takes
        // the top edge and the split container fills what is left. The same order puts
        // thumbnailLabel above thumbnailBox.
        Controls.Add(splitContainer);
        Controls.Add(headerPanel);
        ApplyScaledMetrics();

        propertyGrid.SelectedGridItemChanged += PropertyGrid_SelectedGridItemChanged;
        propertyGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
        thumbnailBox.Paint += ThumbnailBox_Paint;
        HandleCreated += (_, _) => VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid);
        // Unhooks the function's event so the function keeps no reference to this disposed
        // control.
        Disposed += (_, _) =>
        {
            if (selectedTransferFunction is not null)
            {
                selectedTransferFunction.PropertyChanged -= TransferFunction_Changed;
            }
        };
    }

    public object? SelectedObject
    {
        get => propertyGrid.SelectedObject;
        set
        {
            propertyGrid.SelectedObject = value;
            selectionLabel.Text = GetSelectionName(value);
            UpdateThumbnail();
        }
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        UpdatePreviewHeight();
    }

    // Mono's UserControl has no OnDpiChangedAfterParent to override.
    protected void OnDpiChangedAfterParent(EventArgs e)
    {
        ApplyScaledMetrics();
    }

    private void PropertyGrid_SelectedGridItemChanged(object? sender, SelectedGridItemChangedEventArgs e)
    {
        UpdateThumbnail();
    }

    /// <summary>
    /// An edit may rename the object or replace its transfer function, so both the label and the
    /// preview are resolved again.
    /// </summary>
    private void PropertyGrid_PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
    {
        selectionLabel.Text = GetSelectionName(propertyGrid.SelectedObject);
        UpdateThumbnail();
    }

    private void UpdateThumbnail()
    {
        // Unsubscribing first keeps the control hooked to at most one function at a time.
        if (selectedTransferFunction is not null)
        {
            selectedTransferFunction.PropertyChanged -= TransferFunction_Changed;
        }

        // An analog input or 1D block whose TransferFunction is null also yields null, which
        // collapses the preview.
        selectedTransferFunction = propertyGrid.SelectedObject switch
        {
            TransferFunction transferFunction => transferFunction,
            objAnalogInput analogInput => analogInput.TransferFunction,
            objTransferFunction1D transfer1D => transfer1D.TransferFunction,
            _ => null
        };

        if (selectedTransferFunction is not null)
        {
            selectedTransferFunction.PropertyChanged += TransferFunction_Changed;
        }

        splitContainer.Panel2Collapsed = selectedTransferFunction is null;
        UpdatePreviewHeight();
        thumbnailBox.Invalidate();
    }

    private void ThumbnailBox_Paint(object? sender, PaintEventArgs e)
    {
        if (selectedTransferFunction is null)
        {
            e.Graphics.Clear(thumbnailBox.BackColor);
            return;
        }

        // One pixel comes off each size so lines drawn on the right and bottom edges stay visible,
        // and Max keeps a zero-size box from giving negative bounds.
        var bounds = new RectangleF(0, 0, Math.Max(0, thumbnailBox.Width - 1), Math.Max(0, thumbnailBox.Height - 1));
        VisualisorTransferFunctionGraph.DrawThumbnail(e.Graphics, bounds, selectedTransferFunction);
    }

    private void TransferFunction_Changed(object? sender, EventArgs e)
    {
        thumbnailBox.Invalidate();
    }

    private void ApplyScaledMetrics()
    {
        // Converts 96-DPI pixels to device pixels, never below 1; at 144 DPI, 38 becomes 57.
        int Scale(int logicalPixels) => Math.Max(1, (int)Math.Round(logicalPixels * DeviceDpi / 96.0F));

        Padding = new Padding(Scale(1));
        headerPanel.Height = Scale(38);
        headerPanel.ColumnStyles[0].Width = Scale(92);
        headerLabel.Padding = new Padding(Scale(10), 0, 0, 0);
        selectionLabel.Padding = new Padding(0, 0, Scale(10), 0);
        splitContainer.SplitterWidth = Scale(4);
        thumbnailLabel.Height = Scale(28);
        thumbnailLabel.Padding = new Padding(Scale(10), 0, 0, 0);
        UpdatePreviewHeight();
    }

    private void UpdatePreviewHeight()
    {
        int Scale(int logicalPixels) => Math.Max(1, (int)Math.Round(logicalPixels * DeviceDpi / 96.0F));

        // Nothing to size while the preview is hidden or before the container has a height.
        if (splitContainer.Panel2Collapsed || splitContainer.Height <= 0)
        {
            return;
        }

        int minPropertyGridHeight = Scale(150);
        int minThumbnailHeight = Scale(120);
        // The preview gets a third of the height, held between 140 and 220 scaled pixels. At 96
        // DPI and a height of 600 the preview gets 200, and the splitter distance is 600 - 200 - 4
        // = 396, inside 150..476.
        int thumbnailHeight = Math.Clamp(splitContainer.Height / 3, Scale(140), Scale(220));
        int availableForPropertyGrid = splitContainer.Height - minThumbnailHeight - splitContainer.SplitterWidth;
        // When the grid would get under 150 scaled pixels, as at a height of 250 where only 126
        // remain, the splitter is left where it is.
        if (availableForPropertyGrid < minPropertyGridHeight)
        {
            return;
        }

        splitContainer.SplitterDistance = Math.Clamp(
            splitContainer.Height - thumbnailHeight - splitContainer.SplitterWidth,
            minPropertyGridHeight,
            availableForPropertyGrid);
    }

    private static string GetSelectionName(object? value)
    {
        if (value is PDMobjBaseClass obj && !string.IsNullOrWhiteSpace(obj.Name))
        {
            return obj.Name;
        }

        // Falls back to the type name for unnamed or non-PDM objects, and to "No selection" for
        // null.
        return value?.GetType().Name ?? "No selection";
    }

    private void PropertyGridWithThumbnail_Load(object? sender, EventArgs e)
    {
    }
}
