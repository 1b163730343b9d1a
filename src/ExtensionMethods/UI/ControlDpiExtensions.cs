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

        extension(Control control)
        {
            /// <summary>
            /// The DPI of the display the control is shown on (96 at 100% scale).
            /// </summary>
            public int DeviceDpi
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
        }
    }
}
