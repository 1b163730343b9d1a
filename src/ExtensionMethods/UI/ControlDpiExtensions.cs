// Lets the lines that read DeviceDpi bare, inside a control's own members, find it too.
global using static EVLAZA.ControlDpiExtensions;
using System;
using System.Drawing;
using System.Windows.Forms;

// In the root namespace so that every EVLAZA.* file sees it without a using line.
namespace EVLAZA
{
    /// <summary>
    /// DPI members of newer WinForms that Mono's System.Windows.Forms lacks. Mono has no
    /// per-monitor DPI, so a control's device DPI is the display's DPI.
    /// </summary>
    public static class ControlDpiExtensions
    {
        private static int _systemDpi;

        /// <summary>
        /// The DPI of the display (96 at 100% scale).
        /// </summary>
        public static int DeviceDpi
        {
            get
            {
                if (_systemDpi == 0)
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        _systemDpi = (int)Math.Round(g.DpiX);
                    }
                }
                return _systemDpi;
            }
        }

        extension(Control control)
        {
            /// <summary>
            /// The DPI of the display the control is shown on.
            /// </summary>
            public int DeviceDpi => ControlDpiExtensions.DeviceDpi;
        }
    }
}
