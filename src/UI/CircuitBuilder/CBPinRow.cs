namespace EVLAZA.UI.CircuitBuilder
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using EVLAZA.PDMObjects;
    using EVLAZA.PDMObjects.Pins;

    /// <summary>
    /// One pin choice of a circuit builder: a caption, the chosen pin shown as frmCBAnalogSwitch
    /// shows it (dark red "PIN NOT SET", sea green pin code) and a Choose button that opens the
    /// pin selector with the pins the builder has already taken.
    /// </summary>
    internal class CBPinRow
    {
        private readonly PDMPinsType pinType;
        private readonly Func<List<string>> usedPins;
        private readonly Label lblCaption;
        private readonly Label lblPin;
        private readonly Button btnChoose;

        /// <summary>
        /// "0" until a pin is chosen, the unset value the objects use.
        /// </summary>
        public string Pin { get; private set; } = "0";

        public bool IsSet => Pin != "0";

        public bool Enabled
        {
            get => btnChoose.Enabled;
            set { btnChoose.Enabled = value; lblCaption.Enabled = value; lblPin.Enabled = value; }
        }

        public CBPinRow(Control parent, string caption, PDMPinsType pinType, int x, int y, Func<List<string>> usedPins)
        {
            this.pinType = pinType;
            this.usedPins = usedPins;

            lblCaption = new Label { AutoSize = true, Location = new Point(x, y + 6), Text = caption };
            lblPin = new Label
            {
                Location = new Point(x + 150, y + 2),
                Size = new Size(100, 23),
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "PIN NOT SET",
                BackColor = Color.DarkRed,
                ForeColor = Color.White
            };
            btnChoose = new Button { Location = new Point(x + 256, y), Size = new Size(75, 27), Text = "Choose..." };
            btnChoose.Click += (s, e) => ChoosePin();

            parent.Controls.Add(lblCaption);
            parent.Controls.Add(lblPin);
            parent.Controls.Add(btnChoose);
        }

        private void ChoosePin()
        {
            using (frmPinSelector frmPins = new frmPinSelector(pinType, null, usedPins()))
            {
                if (frmPins.ShowDialog() == DialogResult.OK)
                {
                    objRWPin pin = frmPins.SelectedPin;
                    if (pin != null)
                    {
                        Pin = $"{pin.ConnectorName}{pin.PinNumber}";
                        lblPin.Text = Pin;
                        lblPin.BackColor = Color.DarkSeaGreen;
                    }
                }
                else
                {
                    MessageBox.Show("No pin selected.");
                    Pin = "0";
                    lblPin.Text = "PIN NOT SET";
                    lblPin.BackColor = Color.DarkRed;
                }
            }
        }

        /// <summary>
        /// The set pins of the given rows, without duplicates (ignoring case).
        /// </summary>
        public static List<string> UsedPins(params CBPinRow[] rows)
        {
            return rows.Where(r => r != null && r.IsSet)
                       .Select(r => r.Pin)
                       .Distinct(StringComparer.OrdinalIgnoreCase)
                       .ToList();
        }
    }
}
