/*
 * Small dialog that shows one flat swatch button per KeypadLEDColor value and returns the colour
 * that is clicked. The constructor builds everything itself: a FlowLayoutPanel fills the form and
 * wraps the 50-pixel swatches, each painted with GetDrawingColor and given a tooltip of the enum
 * name. Clicking a swatch stores SelectedColor and closes with DialogResult.OK; closing any other
 * way leaves SelectedColor at its default rather than at currentColor.
 */
using EVLAZA.PDMObjects;
using EVLAZA.UI.VisualElements;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.Wizards
{
    public class frmKeypadColorPicker : Form
    {
        public objCANKeyPadButton.KeypadLEDColor SelectedColor { get; private set; }

        public frmKeypadColorPicker(objCANKeyPadButton.KeypadLEDColor currentColor)
        {
            this.Text = "Select LED Color";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Size = new Size(260, 160);
            this.ShowInTaskbar = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            var palettePanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
                AutoScroll = false
            };
            
            this.Controls.Add(palettePanel);

            foreach (var colorEnum in Enum.GetValues(typeof(objCANKeyPadButton.KeypadLEDColor)))
            {
                var color = (objCANKeyPadButton.KeypadLEDColor)colorEnum;
                var btn = new Button
                {
                    Size = new Size(50, 50),
                    FlatStyle = FlatStyle.Flat,
                    Margin = new Padding(3),
                    BackColor = objCANKeyPadButton.GetDrawingColor(color)
                };
                
                // Off is checked first, so when currentColor is Off that swatch gets the gray
                // border and "OFF" text instead of the white highlight.
                if (color == objCANKeyPadButton.KeypadLEDColor.Off)
                {
                    btn.Text = "OFF";
                    btn.ForeColor = Color.White;
                    btn.FlatAppearance.BorderColor = Color.Gray;
                }
                else if (color == currentColor)
                {
                    btn.FlatAppearance.BorderColor = Color.White;
                    btn.FlatAppearance.BorderSize = 2;
                }

                var toolTip = new ToolTip();
                toolTip.SetToolTip(btn, color.ToString());

                // Each loop pass declares its own color variable, so every lambda captures its own
                // swatch's colour rather than the last one.
                btn.Click += (s, e) =>
                {
                    SelectedColor = color;
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                };
                
                palettePanel.Controls.Add(btn);
            }
        }

        private void InitializeComponent()
        {
            
        }
    }
}
