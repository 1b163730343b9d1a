/*
 * Constructs the headlights circuit-builder wizard form, whose three tab-page controls are laid
 * out by the designer partial.
 */
using System;
using System.Windows.Forms;

namespace EVLAZA.UI.CircuitBuilder
{
    public partial class frmCBHeadLights : Form
    {
        public frmCBHeadLights()
        {
            // Also attaches frmCBHeadLights_Load to Load, so it must run before the form is shown.
            InitializeComponent();
        }

        private void frmCBHeadLights_Load(object sender, EventArgs e)
        {

        }
    }
}
