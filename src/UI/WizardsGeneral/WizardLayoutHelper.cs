using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.WizardsGeneral
{
    /// <summary>
    /// Helper methods to lay out wizard form buttons along the bottom
    /// in a right- or left-aligned row, accounting for 125% scaling.
    ///
    /// Usage from a wizard form .cs (self-contained — same for Pid, Binary, Freq,
    /// and any future wizard):
    ///
    ///     private void frmWizBinaryInput_Load(object sender, EventArgs e)
    ///     {
    ///         WizardLayoutHelper.PlaceRightRow(this,
    ///             CurrentAutoScaleDimensions, AutoScaleDimensions,
    ///             designRightMargin: 9, designBottomMargin: 7, designSpacing: 6,
    ///             btnHelp, btnFinish, btnCancel);
    ///     }
    ///
    /// Buttons are passed in left-to-right order. This method only repositions
    /// the buttons it is given — it has no coupling to the parent form, so any
    /// number of wizards can use it independently.
    /// </summary>
    internal static class WizardLayoutHelper
    {
        /// <summary>
        /// Right-align a horizontal row of buttons near the bottom-right of
        /// <paramref name="container"/>.
        /// </summary>
        /// <param name="container">The form (or panel) that owns the buttons.</param>
        /// <param name="currentDims">CurrentAutoScaleDimensions of the form.</param>
        /// <param name="designDims">AutoScaleDimensions the controls were designed for.</param>
        /// <param name="designRightMargin">
        /// Designer-time gap between the right edge of the rightmost button
        /// and the form's right client edge. Adjust as necessary.
        /// Example: 9.
        /// </param>
        /// <param name="designBottomMargin">
        /// Designer-time gap between the bottom edge of the row and the form's
        /// bottom client edge. Example: 7.
        /// </param>
        /// <param name="designSpacing">
        /// Designer-time gap between adjacent buttons. Example: 6.
        /// </param>
        /// <param name="buttonsLeftToRight">Buttons in visual left-to-right order.</param>
        public static void PlaceRightRow(
            Control container,
            SizeF currentDims,
            SizeF designDims,
            int designRightMargin,
            int designBottomMargin,
            int designSpacing,
            params Control[] buttonsLeftToRight)
        {
            // A null or empty list moves nothing.
            if (buttonsLeftToRight == null || buttonsLeftToRight.Length == 0)
                return;

            // Scale factor relative to design-time dimensions
            float fx = currentDims.Width / designDims.Width;
            float fy = currentDims.Height / designDims.Height;

            // Math.Round rounds halves to even. At 120/96 = 1.25, the margin 9 becomes 11, spacing
            // 7.5 becomes 8 and bottom 8.75 becomes 9.
            int rightMargin = (int)Math.Round(designRightMargin * fx);
            int bottomMargin = (int)Math.Round(designBottomMargin * fy);
            // Horizontal gaps use the width factor.
            int spacing = (int)Math.Round(designSpacing * fx);

            // Tallest button drives vertical placement
            int maxH = 0;
            foreach (Control c in buttonsLeftToRight)
                if (c.Height > maxH) maxH = c.Height;

            // All buttons share one top edge, so the tallest one sets the row. With client height
            // 457, height 33 and margin 7, y is 417, which matches the designer.
            int y = container.ClientSize.Height - maxH - bottomMargin;
            // Starts from the right edge, e.g. 687 − 9 = 678, giving Cancel 603, Finish 522 and
            // Help 441.
            int x = container.ClientSize.Width - rightMargin;

            // Walk right-to-left
            for (int i = buttonsLeftToRight.Length - 1; i >= 0; i--)
            {
                Control c = buttonsLeftToRight[i];
                x -= c.Width;
                c.Location = new Point(x, y);
                // Keeps each moved button above any sibling it now overlaps.
                c.BringToFront();

                // No gap is added before the leftmost button.
                if (i > 0)                  // step left by the gap
                    x -= spacing;
            }
        }

        /// <summary>
        /// Left-align a horizontal row of buttons near the bottom-left of
        /// <paramref name="container"/>. Same semantics as PlaceRightRow but
        /// distances are measured from the form's left client edge.
        ///
        /// Buttons are passed in the order they will appear, left to right.
        /// </summary>
        public static void PlaceLeftRow(
            Control container,
            SizeF currentDims,
            SizeF designDims,
            int designLeftMargin,
            int designBottomMargin,
            int designSpacing,
            params Control[] buttonsLeftToRight)
        {
            if (buttonsLeftToRight == null || buttonsLeftToRight.Length == 0)
                return;

            float fx = currentDims.Width / designDims.Width;
            float fy = currentDims.Height / designDims.Height;

            int leftMargin = (int)Math.Round(designLeftMargin * fx);
            int bottomMargin = (int)Math.Round(designBottomMargin * fy);
            int spacing = (int)Math.Round(designSpacing * fx);

            int maxH = 0;
            foreach (Control c in buttonsLeftToRight)
                if (c.Height > maxH) maxH = c.Height;

            int y = container.ClientSize.Height - maxH - bottomMargin;
            // The first button sits at the scaled left margin.
            int x = leftMargin;

            // Walk left-to-right
            for (int i = 0; i < buttonsLeftToRight.Length; i++)
            {
                Control c = buttonsLeftToRight[i];
                c.Location = new Point(x, y);
                c.BringToFront();
                // A gap is also added after the last button, but it is never used.
                x += c.Width + spacing;
            }
        }
    }
}
