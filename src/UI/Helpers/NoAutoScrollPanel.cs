using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.Helpers
{
    public class NoAutoScrollPanel : Panel
    {
        /// <summary>
        /// Panel normally scrolls a focused child into view; returning the current position keeps
        /// the view still.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            // STOP the auto-scroll. By returning the current position,
            // the parent cannot "see" the control and will not move the panel.
            return this.AutoScrollPosition;
        }
    }
}
