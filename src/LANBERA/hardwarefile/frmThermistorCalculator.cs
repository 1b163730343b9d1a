/*
 * Builds a fixed-size dialog with three editable resistance/temperature pairs, pre-filled with
 * defaults. When the button is clicked, it solves the Steinhart-Hart coefficients A, B and C from
 * those pairs and stores them on the form. The button carries DialogResult.OK, so a modal caller
 * sees OK unless the handler resets the result after a failure. CalculateSteinhartHartTemp reads
 * the stored coefficients, so it is only meaningful after a successful click; before that all
 * three are zero.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANBERA.hardwarefile
{
    public class frmThermistorCalculator : Form
    {
        private double A, B, C;
        private TextBox[] txtRes = new TextBox[3];
        private TextBox[] txtTemp = new TextBox[3];

        public frmThermistorCalculator()
        {
            this.Text = "Thermistor Coefficients (Steinhart-Hart)";
            this.Size = new Size(350, 260);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            Label lblInstr = new Label { Text = "Enter 3 Resistance/Temp pairs:", Location = new Point(10, 10), AutoSize = true };
            this.Controls.Add(lblInstr);

            // Headers
            Label lblR = new Label { Text = "Resistance (Ohms)", Location = new Point(20, 35), AutoSize = true };
            Label lblT = new Label { Text = "Temp (°C)", Location = new Point(180, 35), AutoSize = true };
            this.Controls.AddRange(new Control[] { lblR, lblT });

            // Inputs
            int y = 60;
            // Default pairs at -10, 25 and 80 °C, spread across the range so that the three
            // equations are well separated.
            double[] defR = { 55330, 10000, 1068 };
            double[] defT = { -10, 25, 80 };

            for (int i = 0; i < 3; i++)
            {
                txtRes[i] = new TextBox { Location = new Point(20, y), Width = 100, Text = defR[i].ToString() };
                txtTemp[i] = new TextBox { Location = new Point(180, y), Width = 100, Text = defT[i].ToString() };
                this.Controls.Add(txtRes[i]);
                this.Controls.Add(txtTemp[i]);
                y += 30;
            }

            Button btnCalc = new Button { Text = "Generate Table", Location = new Point(100, 170), Width = 120, Height = 35, DialogResult = DialogResult.OK };
            btnCalc.Click += BtnCalc_Click;
            this.Controls.Add(btnCalc);
        }

        private void BtnCalc_Click(object sender, EventArgs e)
        {
            try
            {
                // Steinhart-Hart: 1/T = A + B(ln R) + C(ln R)^3
                // Using 3 points to solve for A, B, C.

                double[] lnR = new double[3];
                double[] invT = new double[3];

                for (int i = 0; i < 3; i++)
                {
                    double r = double.Parse(txtRes[i].Text);
                    double t = double.Parse(txtTemp[i].Text);
                    lnR[i] = Math.Log(r);
                    // Steinhart-Hart works in Kelvin, so each Celsius entry is shifted by 273.15;
                    // for example 25 °C becomes 1/298.15.
                    invT[i] = 1.0 / (t + 273.15); // Convert to Kelvin
                }

                // Solve linear system (simple matrix solving for 3 points)
                double L1 = lnR[0], L2 = lnR[1], L3 = lnR[2];
                double Y1 = invT[0], Y2 = invT[1], Y3 = invT[2];

                // C calculation
                double gamma2 = (Y2 - Y1) / (L2 - L1);
                double gamma3 = (Y3 - Y1) / (L3 - L1);
                C = ((gamma3 - gamma2) / (L3 - L2)) * (1.0 / (L1 + L2 + L3));

                // Back-substitution: B comes from the gamma2 equation, then A from the first
                // point's equation, A = Y1 − B·L1 − C·L1³.
                B = gamma2 - C * (L1 * L1 + L1 * L2 + L2 * L2);
                A = Y1 - L1 * (B + C * L1 * L1);
            }
            catch (Exception ex)
            {
                // double.Parse throws on text that is not a number, and any exception inside the
                // try lands here.
                MessageBox.Show("Error calculating coefficients. Check inputs.\n" + ex.Message);
                // Resetting the result keeps the modal dialog open, so the user can correct the
                // inputs instead of the dialog closing with OK.
                this.DialogResult = DialogResult.None;
            }
        }

        private void InitializeComponent()
        {
        }

        // Returns the temperature in Kelvin for the given resistance
        public double CalculateSteinhartHartTemp(double resistance)
        {
            // Non-positive resistance has no real logarithm, so it returns 0 instead of a
            // temperature.
            if (resistance <= 0) return 0;
            double lnR = Math.Log(resistance);
            double invT = A + B * lnR + C * Math.Pow(lnR, 3);
            // Result is in Kelvin; with coefficients still zero, invT is 0 and the double division
            // gives infinity.
            return (1.0 / invT);
        }
    }
}
