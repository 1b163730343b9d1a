/*
 * Shows a row of 24 numbered cells, one per power output, coloured by whether the output is in use
 * and by its last reported runtime state. Callers mark used outputs with SetUsedChannels and
 * report states one channel at a time, and each change recolours cells through Redraw. Unused
 * cells are dim grey, while used ones are green when on, red on fault and blue otherwise.
 * Double-clicking a used cell raises PowerOutputDoubleClicked with its 1-based channel number.
 * Public methods take channels 1 to 24 and ignore other values, except SetUsedChannels, which
 * throws unless given exactly 24 flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.CustomControls;

public partial class PowerOutputStatusStrip : UserControl
{
    /// <summary>
    /// All three arrays are indexed by channel minus one.
    /// </summary>
    private readonly Label[] _cells = new Label[24];
    private readonly bool[] _used = new bool[24];
    private readonly PowerOutputRuntimeState[] _runtime = new PowerOutputRuntimeState[24];

    readonly ToolTip _toolTip = new ToolTip
        { ShowAlways = true, AutomaticDelay = 150, AutoPopDelay = 8000, InitialDelay = 150, ReshowDelay = 50 };

    /// <summary>
    /// Both sizes are computed once in the constructor from the measured font.
    /// </summary>
    public int DesiredHeight { get; }
    public int DesiredWidth { get; }

    public event Action<int> PowerOutputDoubleClicked;

    public PowerOutputStatusStrip()
    {
        DoubleBuffered = true;

        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;

        var flow = new FlowLayoutPanel
        {
            AutoSize = true,
            WrapContents = false,
            Margin = Padding.Empty,
            Padding = new Padding(2, 2, 2, 2)
        };

        // A 7-point font in the control's own family, shared by all cells.
        var font = new Font(Font.FontFamily, 7.0f, FontStyle.Regular);
        var sample = TextRenderer.MeasureText("24", font);

        // measure a sample label
        int labelHeight = sample.Height + 2;
        // At least 18 pixels: if "24" measures 14 wide, 18 is used; if it measures 20, the width
        // is 24.
        int labelWidth = Math.Max(18, sample.Width + 4);

        // Adds the label's top and bottom margins (2 + 2) and the panel's padding (2 + 2); the
        // width adds 2 per cell for the 1-pixel side margins, plus 4 for the panel padding.
        DesiredHeight = labelHeight + 8;
        DesiredWidth = 4 + 24 * (labelWidth + 2);

        for (int ch = 1; ch <= 24; ch++)
        {
            var lbl = new Label
            {
                Text = ch.ToString(),
                TextAlign = ContentAlignment.MiddleCenter,
                Width = labelWidth,
                Height = labelHeight,
                Margin = new Padding(1, 2, 1, 2),
                BorderStyle = BorderStyle.FixedSingle,
                Font = font,
                ForeColor = Color.White,
                BackColor = Color.DimGray
            };
            // The channel number is kept in Tag for the double-click handler.
            lbl.Tag = ch;
            lbl.DoubleClick += Cell_DoubleClick;
            _toolTip.SetToolTip(lbl, $"PO {ch}");
            _cells[ch - 1] = lbl;

            // Every channel starts as Unknown and unused, so the first redraw paints all cells
            // grey.
            _runtime[ch - 1] = PowerOutputRuntimeState.Unknown;

            flow.Controls.Add(lbl);
        }

        Controls.Add(flow);
        RedrawAll();
    }

    private void Cell_DoubleClick(object sender, System.EventArgs e)
    {
        if (sender is not Label lbl) return;

        int ch;
        if (lbl.Tag is int t) ch = t;
        else return;

        if (ch is < 1 or > 24) return;

        // If it's DimGray => not used => ignore double-click
        if (!_used[ch - 1]) return;

        // Raised only for channels marked used; grey cells never raise it.
        PowerOutputDoubleClicked?.Invoke(ch);
    }

    public void SetToolTipText(int channel1to24, string text)
    {
        if (channel1to24 is < 1 or > 24) return;
        // A null text clears the tooltip.
        _toolTip.SetToolTip(_cells[channel1to24 - 1], text ?? string.Empty);
    }

    public void SetUsedChannels(bool[] used24)
    {
        // Throws rather than ignoring bad input, unlike the per-channel setters.
        if (used24 == null || used24.Length != 24)
            throw new System.ArgumentException("used24 must be length 24");

        for (int i = 0; i < 24; i++)
            _used[i] = used24[i];

        RedrawAll();
    }

    public void SetRuntimeState(int channel1to24, PowerOutputRuntimeState state)
    {
        if (channel1to24 is < 1 or > 24) return;
        _runtime[channel1to24 - 1] = state;
        // Only this cell is repainted; for an unused channel the state is kept and shows once the
        // channel is marked used.
        Redraw(channel1to24);
    }

    public void ResetAllRuntimeToUnknown()
    {
        for (int i = 0; i < 24; i++)
            _runtime[i] = PowerOutputRuntimeState.Unknown;
        RedrawAll();
    }

    private void RedrawAll()
    {
        for (int ch = 1; ch <= 24; ch++)
            Redraw(ch);
    }

    private void Redraw(int channel1to24)
    {
        int idx = channel1to24 - 1;
        var lbl = _cells[idx];

        if (!_used[idx])
        {
            lbl.BackColor = Color.DimGray;
            lbl.ForeColor = Color.White;
            return;
        }

        // Reset to white because On switches the text to black, so a cell leaving On gets white
        // text again.
        lbl.ForeColor = Color.White;

        switch (_runtime[idx])
        {
            case PowerOutputRuntimeState.On:
                lbl.BackColor = Color.LawnGreen;
                lbl.ForeColor = Color.Black;
                break;

            case PowerOutputRuntimeState.Fault:
                lbl.BackColor = Color.Red;
                break;

            case PowerOutputRuntimeState.Unknown:
            default:
                lbl.BackColor = Color.RoyalBlue;
                break;
        }
    }

    private void PowerOutputStatusStrip_Load(object sender, System.EventArgs e)
    {
    }
}
