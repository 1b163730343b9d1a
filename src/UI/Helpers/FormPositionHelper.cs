using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.Helpers
{
    // Keeps every Form titlebar inside the user's screen so a draggable window can
    // never be stranded off-screen (e.g. across the far end of a multi-monitor setup).
    //
    // Works through Application.Idle: each open form is checked once, the first time
    // it is seen with a created handle. Only forms in the Normal window state are moved.
    internal static class FormPositionHelper
    {
        private static bool _installed;
        /// <summary>
        /// Keyed by HWND rather than Form so a form whose handle is recreated is checked again.
        /// </summary>
        private static readonly HashSet<IntPtr> _seenHandles = new HashSet<IntPtr>();

        public static void Install()
        {
            // Install may be called more than once; the flag keeps OnIdle from being subscribed
            // twice.
            if (_installed) return;
            _installed = true;
            Application.Idle += OnIdle;
        }

        private static void OnIdle(object? sender, EventArgs e)
        {
            // Indexed loop rather than foreach, because a form opening or closing while this runs
            // would make an enumerator throw.
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                Form form;
                try { form = Application.OpenForms[i]; }
                catch { continue; } // collection changed during enumeration; skip this entry
                if (form == null || !form.IsHandleCreated) continue;

                // Evaluate each form once, the first time it is observed.
                if (_seenHandles.Add(form.Handle))
                {
                    EnsureFullyVisible(form);
                    form.FormClosed += OnFormClosed;
                }
            }
        }

        private static void OnFormClosed(object? sender, FormClosedEventArgs e)
        {
            // Drop the handle so a recycled HWND gets a fresh check next time.
            if (sender is Form f && f.IsHandleCreated) _seenHandles.Remove(f.Handle);
        }

        public static void EnsureFullyVisible(Form form)
        {
            if (form == null) return;
            // Minimized and maximized windows are left alone.
            if (form.WindowState != FormWindowState.Normal) return;

            // The screen is the one holding most of the form, and WorkingArea excludes the
            // taskbar, so a window is pushed clear of it.
            Rectangle wa = Screen.FromControl(form).WorkingArea;
            Rectangle b = form.Bounds;
            int left = b.Left, top = b.Top;

            // A window wider than the screen cannot fit horizontally, so it is left where it is
            // rather than pinned to one edge.
            if (b.Width <= wa.Width)
            {
                // Right edge is fixed first and left edge second, so when both would apply the
                // left edge wins and the title bar start stays visible.
                if (b.Right > wa.Right) left = wa.Right - b.Width;
                if (left < wa.Left) left = wa.Left;
            }
            // Keep the title bar reachable; a window taller than the screen is not moved vertically.
            if (b.Height <= wa.Height)
            {
                if (b.Bottom > wa.Bottom) top = wa.Bottom - b.Height;
                if (top < wa.Top) top = wa.Top;
            }

            // Only assign Location when something moved, to avoid a needless move event.
            if (left != b.Left || top != b.Top) form.Location = new Point(left, top);
        }
    }
}
