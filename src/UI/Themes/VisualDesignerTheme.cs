/*
 * Dark colour palette plus helpers that restyle WinForms tool strips, combo boxes, buttons, text
 * and list boxes, property grids and group boxes. Each ApplyTo method sets colours and styles
 * directly on the control, and some also attach Paint or DrawItem handlers that draw the control
 * themselves; those handlers are removed before being added, so calling an ApplyTo method again on
 * the same control leaves exactly one subscription. Disabled-state handlers repaint parts of a
 * control and redraw its text in DisabledFore. Sizes given in 96-DPI pixels are scaled by
 * DeviceDpi / 96 and given a minimum.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace EVLAZA.UI.Themes
{
    /// <summary>
    /// Holds the shared palette; every helper below reads these static colours, so changing one
    /// restyles every control that uses it.
    /// </summary>
    internal static class VisualDesignerTheme
    {
        public static readonly Color ShellBack = Color.FromArgb(16, 20, 24);
        public static readonly Color PanelBack = Color.FromArgb(31, 36, 41);
        public static readonly Color PanelHeaderBack = Color.FromArgb(58, 66, 75);
        public static readonly Color PanelBorder = Color.FromArgb(76, 86, 98);
        public static readonly Color RowBack = Color.FromArgb(35, 40, 45);
        public static readonly Color RowBackAlt = Color.FromArgb(39, 45, 51);
        public static readonly Color Fore = Color.White;
        public static readonly Color MutedFore = Color.FromArgb(197, 207, 219);
        public static readonly Color DisabledFore = Color.FromArgb(130, 142, 155);
        public static readonly Color Accent = Color.FromArgb(0, 194, 255);
        public static readonly Color AccentSelected = Color.FromArgb(0, 122, 204);
        public static readonly Color Danger = Color.FromArgb(232, 92, 92);
        public static readonly Color Line = Color.FromArgb(72, 82, 94);

        /// <summary>
        /// Maps ProfessionalColorTable entries to the palette; each gradient's begin, middle and
        /// end share one colour, so strips, menus and buttons render as flat fills.
        /// </summary>
        private sealed class ColorTable : ProfessionalColorTable
        {
            public override Color ToolStripGradientBegin => VisualDesignerTheme.ShellBack;
            public override Color ToolStripGradientMiddle => VisualDesignerTheme.ShellBack;
            public override Color ToolStripGradientEnd => VisualDesignerTheme.ShellBack;
            public override Color ToolStripBorder => VisualDesignerTheme.PanelBorder;
            public override Color ToolStripDropDownBackground => VisualDesignerTheme.PanelBack;
            public override Color ImageMarginGradientBegin => VisualDesignerTheme.PanelBack;
            public override Color ImageMarginGradientMiddle => VisualDesignerTheme.PanelBack;
            public override Color ImageMarginGradientEnd => VisualDesignerTheme.PanelBack;
            public override Color SeparatorDark => VisualDesignerTheme.PanelBorder;
            public override Color SeparatorLight => VisualDesignerTheme.Line;
            public override Color ButtonSelectedGradientBegin => VisualDesignerTheme.PanelHeaderBack;
            public override Color ButtonSelectedGradientMiddle => VisualDesignerTheme.PanelHeaderBack;
            public override Color ButtonSelectedGradientEnd => VisualDesignerTheme.PanelHeaderBack;
            public override Color ButtonPressedGradientBegin => VisualDesignerTheme.AccentSelected;
            public override Color ButtonPressedGradientMiddle => VisualDesignerTheme.AccentSelected;
            public override Color ButtonPressedGradientEnd => VisualDesignerTheme.AccentSelected;
            public override Color MenuItemSelected => VisualDesignerTheme.PanelHeaderBack;
            public override Color MenuItemSelectedGradientBegin => VisualDesignerTheme.PanelHeaderBack;
            public override Color MenuItemSelectedGradientEnd => VisualDesignerTheme.PanelHeaderBack;
            public override Color MenuItemBorder => VisualDesignerTheme.Accent;
            public override Color MenuItemPressedGradientBegin => VisualDesignerTheme.PanelHeaderBack;
            public override Color MenuItemPressedGradientMiddle => VisualDesignerTheme.PanelHeaderBack;
            public override Color MenuItemPressedGradientEnd => VisualDesignerTheme.PanelHeaderBack;
            public override Color CheckBackground => VisualDesignerTheme.PanelHeaderBack;
            public override Color CheckSelectedBackground => VisualDesignerTheme.PanelHeaderBack;
            public override Color CheckPressedBackground => VisualDesignerTheme.AccentSelected;
        }

        /// <summary>
        /// A new renderer and colour table are created on every call; Professional mode is set
        /// before the custom renderer is assigned.
        /// </summary>
        public static void ApplyToToolStrip(ToolStrip strip)
        {
            strip.BackColor = ShellBack;
            strip.ForeColor = Fore;
            strip.RenderMode = ToolStripRenderMode.Professional;
            strip.Renderer = new ToolStripProfessionalRenderer(new ColorTable());
        }

        public static void ApplyToComboBox(ComboBox comboBox)
        {
            comboBox.BackColor = RowBack;
            comboBox.ForeColor = Fore;
            comboBox.FlatStyle = FlatStyle.Flat;
            // Owner drawing is what makes DrawItem fire; without it DrawComboBoxItem is never
            // called and items keep the system colours.
            comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            // Height is the larger of font height plus scaled padding and a scaled minimum row. At
            // 96 DPI with a 15 px font: 15 + 4 = 19 against 22, so rows are 22 px; at 144 DPI the
            // minimum becomes 33.
            comboBox.ItemHeight = Math.Max(
                comboBox.Font.Height + Math.Max(2, (int)Math.Round(4f * comboBox.DeviceDpi / 96f)),
                Math.Max(18, (int)Math.Round(22f * comboBox.DeviceDpi / 96f)));
            // Removing first keeps repeated calls from stacking handlers; removing a handler that
            // is not attached does nothing.
            comboBox.DrawItem -= DrawComboBoxItem;
            comboBox.DrawItem += DrawComboBoxItem;
        }

        /// <summary>
        /// primary sets the background and hover colours; destructive sets the text and border
        /// colours and takes precedence for the border. With both true the button has an
        /// AccentSelected fill with Danger text and border.
        /// </summary>
        public static void ApplyToButton(Button button, bool primary = false, bool destructive = false)
        {
            button.BackColor = primary ? AccentSelected : PanelBack;
            button.ForeColor = destructive ? Danger : Fore;
            button.FlatStyle = FlatStyle.Flat;
            // Turning this off lets the assigned BackColor show instead of the visual-style
            // background.
            button.UseVisualStyleBackColor = false;
            button.FlatAppearance.BorderColor = destructive ? Danger : (primary ? Accent : PanelBorder);
            button.FlatAppearance.BorderSize = 1;
            button.FlatAppearance.MouseOverBackColor = primary ? Accent : PanelHeaderBack;
            button.FlatAppearance.MouseDownBackColor = AccentSelected;
            // The Paint handler only acts while the button is disabled, so it can stay attached
            // permanently.
            button.Paint -= PaintDisabledButton;
            button.Paint += PaintDisabledButton;
        }

        public static void ApplyToTextBox(TextBox textBox)
        {
            textBox.BackColor = RowBack;
            textBox.ForeColor = Fore;
            textBox.BorderStyle = BorderStyle.FixedSingle;
        }

        public static void ApplyToListBox(ListBox listBox)
        {
            listBox.BackColor = RowBack;
            listBox.BorderStyle = BorderStyle.FixedSingle;
            listBox.ForeColor = Fore;
        }

        public static void ApplyToPropertyGrid(PropertyGrid grid)
        {
            // The lines commented out below set colours that Mono's PropertyGrid does not have.
            grid.BackColor = PanelBack;
            grid.CategoryForeColor = Accent;
            // grid.CategorySplitterColor = Line;
            grid.CommandsBackColor = PanelBack;
            // grid.CommandsBorderColor = Line;
            grid.CommandsForeColor = Fore;
            // grid.DisabledItemForeColor = DisabledFore;
            grid.HelpBackColor = Color.FromArgb(39, 45, 52);
            // grid.HelpBorderColor = Line;
            grid.HelpForeColor = MutedFore;
            grid.LineColor = Line;
            // grid.SelectedItemWithFocusBackColor = AccentSelected;
            // grid.SelectedItemWithFocusForeColor = Fore;
            grid.ViewBackColor = RowBack;
            // grid.ViewBorderColor = Line;
            grid.ViewForeColor = Fore;
            // Runs after the colours are set so the grid's own toolbar, a child ToolStrip, also
            // gets the dark renderer.
            ApplyToNestedToolStrips(grid);
        }

        /// <summary>
        /// Only direct children are restyled; Labels get MutedFore, check boxes and radio buttons
        /// get the panel colours, and any other child keeps its current colours.
        /// </summary>
        public static void ApplyToSettingsGroup(GroupBox group)
        {
            group.BackColor = PanelBack;
            group.ForeColor = Accent;
            foreach (Control child in group.Controls)
            {
                if (child is Label)
                {
                    child.ForeColor = MutedFore;
                }
                else if (child is CheckBox || child is RadioButton)
                {
                    child.BackColor = PanelBack;
                    child.ForeColor = Fore;
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first starting with root itself; controls added after this call are
        /// not hooked unless it is called again.
        /// </summary>
        public static void ApplyDisabledTextFix(Control root)
        {
            if (root == null) return;
            HookDisabledText(root);
            foreach (Control child in root.Controls)
            {
                ApplyDisabledTextFix(child);
            }
        }

        /// <summary>
        /// Only GroupBox, CheckBox, RadioButton and Label (including Label subclasses) are hooked;
        /// buttons get their disabled painting from ApplyToButton instead.
        /// </summary>
        private static void HookDisabledText(Control control)
        {
            if (control is GroupBox)
            {
                control.Paint -= PaintDisabledGroupBox;
                control.Paint += PaintDisabledGroupBox;
            }
            else if (control is CheckBox || control is RadioButton)
            {
                control.Paint -= PaintDisabledCheckBox;
                control.Paint += PaintDisabledCheckBox;
            }
            else if (control is Label)
            {
                control.Paint -= PaintDisabledLabel;
                control.Paint += PaintDisabledLabel;
            }
        }

        /// <summary>
        /// Recurses into every child that has children, including a ToolStrip itself, so strips
        /// nested at any depth are restyled.
        /// </summary>
        private static void ApplyToNestedToolStrips(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is ToolStrip strip)
                {
                    ApplyToToolStrip(strip);
                }

                if (child.HasChildren)
                {
                    ApplyToNestedToolStrips(child);
                }
            }
        }

        private static void PaintDisabledButton(object sender, PaintEventArgs e)
        {
            // Enabled buttons return here and keep their normal flat painting.
            if (sender is not Button button || button.Enabled) return;

            using var background = new SolidBrush(PanelBack);
            e.Graphics.FillRectangle(background, button.ClientRectangle);
            ControlPaint.DrawBorder(e.Graphics, button.ClientRectangle, Line, ButtonBorderStyle.Solid);

            // Example: at 96 DPI the padding is 8 by 2; at 120 DPI 8 * 1.25 = 10 and 2 * 1.25 =
            // 2.5, which Math.Round takes to 2.
            int horizontalPadding = Math.Max(4, (int)Math.Round(8f * button.DeviceDpi / 96f));
            int verticalPadding = Math.Max(1, (int)Math.Round(2f * button.DeviceDpi / 96f));
            // Negative inflation shrinks the rectangle on every side: a 100 by 30 button at 96 DPI
            // gives text bounds of 84 by 26 at offset (8, 2).
            var bounds = Rectangle.Inflate(button.ClientRectangle, -horizontalPadding, -verticalPadding);
            TextRenderer.DrawText(
                e.Graphics,
                button.Text,
                button.Font,
                bounds,
                DisabledFore,
                GetTextFormatFlags(button.TextAlign, singleLine: true) | TextFormatFlags.EndEllipsis);
        }

        private static void PaintDisabledLabel(object sender, PaintEventArgs e)
        {
            // Enabled labels and labels with no text are left to their default painting.
            if (sender is not Label label || label.Enabled || string.IsNullOrEmpty(label.Text)) return;

            // Text is inset by the label's Padding, while the fill below covers the whole client
            // area to hide the previously drawn text.
            var bounds = Rectangle.FromLTRB(
                label.ClientRectangle.Left + label.Padding.Left,
                label.ClientRectangle.Top + label.Padding.Top,
                label.ClientRectangle.Right - label.Padding.Right,
                label.ClientRectangle.Bottom - label.Padding.Bottom);
            using var background = new SolidBrush(label.BackColor);
            e.Graphics.FillRectangle(background, label.ClientRectangle);
            TextRenderer.DrawText(
                e.Graphics,
                label.Text,
                label.Font,
                bounds,
                DisabledFore,
                GetTextFormatFlags(label.TextAlign, singleLine: false)
                | (label.UseMnemonic ? TextFormatFlags.Default : TextFormatFlags.NoPrefix));
        }

        private static void PaintDisabledCheckBox(object sender, PaintEventArgs e)
        {
            // ButtonBase matches both CheckBox and RadioButton, the two types HookDisabledText
            // attaches this handler to.
            if (sender is not ButtonBase box || box.Enabled || string.IsNullOrEmpty(box.Text)) return;

            int glyphWidth = GetDisabledGlyphWidth(e.Graphics, box);
            int gap = Math.Max(2, (int)Math.Round(4f * box.DeviceDpi / 96f));
            // The text area starts after the glyph and a gap, and only that area is filled, so the
            // glyph at the left edge stays as drawn. Example: glyph 13, gap 4, width 100 gives x =
            // 17 and width 83; the width is clamped at 0 for very narrow boxes.
            var bounds = new Rectangle(glyphWidth + gap, 0, Math.Max(0, box.ClientSize.Width - glyphWidth - gap), box.ClientSize.Height);

            using var background = new SolidBrush(box.BackColor);
            e.Graphics.FillRectangle(background, bounds);
            TextRenderer.DrawText(
                e.Graphics,
                box.Text,
                box.Font,
                bounds,
                DisabledFore,
                GetTextFormatFlags(box.TextAlign, singleLine: false)
                | (box.UseMnemonic ? TextFormatFlags.Default : TextFormatFlags.NoPrefix));
        }

        private static int GetDisabledGlyphWidth(Graphics graphics, ButtonBase box)
        {
            // With visual styles the renderer reports the themed glyph size for the disabled
            // state; otherwise a fixed 13 px at 96 DPI is scaled.
            if (Application.RenderWithVisualStyles)
            {
                return box is CheckBox
                    ? CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedDisabled).Width
                    : RadioButtonRenderer.GetGlyphSize(graphics, RadioButtonState.UncheckedDisabled).Width;
            }

            return (int)Math.Round(13f * box.DeviceDpi / 96f);
        }

        private static void PaintDisabledGroupBox(object sender, PaintEventArgs e)
        {
            if (sender is not GroupBox group || group.Enabled || string.IsNullOrEmpty(group.Text)) return;

            // The caption is placed at a scaled left offset and measured as a single line so only
            // the caption strip is covered, not the group's border.
            int left = Math.Max(4, (int)Math.Round(8f * group.DeviceDpi / 96f));
            Size textSize = TextRenderer.MeasureText(
                e.Graphics,
                group.Text,
                group.Font,
                new Size(group.Width, group.Font.Height),
                TextFormatFlags.SingleLine);
            // Width is clipped to the space right of the offset: a 200 px group with left 8 and a
            // 250 px caption gets 192 px of caption.
            var bounds = new Rectangle(left, 0, Math.Min(textSize.Width, Math.Max(0, group.Width - left)), textSize.Height);
            using var background = new SolidBrush(group.BackColor);
            e.Graphics.FillRectangle(background, bounds);
            TextRenderer.DrawText(e.Graphics, group.Text, group.Font, bounds, DisabledFore, TextFormatFlags.SingleLine);
        }

        /// <summary>
        /// Converts a ContentAlignment flag value into TextFormatFlags by testing which column and
        /// row it belongs to; any alignment not in the center or right column falls back to Left,
        /// and any not in the bottom or middle row falls back to Top. Example: MiddleRight gives
        /// Right | VerticalCenter. singleLine chooses SingleLine, otherwise WordBreak allows
        /// wrapping.
        /// </summary>
        private static TextFormatFlags GetTextFormatFlags(ContentAlignment alignment, bool singleLine)
        {
            TextFormatFlags horizontal = (alignment & (ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter | ContentAlignment.TopCenter)) != 0
                ? TextFormatFlags.HorizontalCenter
                : ((alignment & (ContentAlignment.MiddleRight | ContentAlignment.BottomRight | ContentAlignment.TopRight)) != 0
                    ? TextFormatFlags.Right
                    : TextFormatFlags.Left);

            TextFormatFlags vertical = (alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0
                ? TextFormatFlags.Bottom
                : ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0
                    ? TextFormatFlags.VerticalCenter
                    : TextFormatFlags.Top);

            return horizontal | vertical | (singleLine ? TextFormatFlags.SingleLine : TextFormatFlags.WordBreak);
        }

        private static void DrawComboBoxItem(object? sender, DrawItemEventArgs e)
        {
            if (sender is not ComboBox comboBox)
            {
                return;
            }

            // The highlight applies only to dropdown list items; the edit portion of the closed
            // box is always drawn with RowBack even when its state includes Selected.
            bool selected = (e.State & DrawItemState.ComboBoxEdit) != DrawItemState.ComboBoxEdit
                && (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            var backColor = selected ? AccentSelected : RowBack;
            using (var backgroundBrush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
            }

            var foreColor = comboBox.Enabled ? Fore : DisabledFore;
            // An index outside the item list, such as -1 for the edit portion with nothing
            // selected, falls back to the combo box's current Text.
            string text = e.Index >= 0 && e.Index < comboBox.Items.Count
                ? comboBox.GetItemText(comboBox.Items[e.Index])
                : comboBox.Text;
            // Horizontal inset of 3 px at 96 DPI, never below 2, applied on both sides.
            int padding = Math.Max(2, (int)Math.Round(3f * comboBox.DeviceDpi / 96f));
            var textBounds = new Rectangle(
                e.Bounds.X + padding,
                e.Bounds.Y,
                Math.Max(0, e.Bounds.Width - (padding * 2)),
                e.Bounds.Height);

            TextRenderer.DrawText(
                e.Graphics,
                text,
                comboBox.Font,
                textBounds,
                foreColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

            // The focus rectangle uses the same colours as the item, so it stays visible on both
            // the selected and normal backgrounds.
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, foreColor, backColor);
            }
        }
    }
}
