/*
 * A TextBox that, each time its non-client area is repainted, draws a one-pixel steel-blue
 * rectangle along the outer edge of its whole window, on top of the standard frame.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GardaVik.Objects
{
    public class CustomBorderTextBox : TextBox
    {
        private const int WM_NCPAINT = 0x85;

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        protected override void WndProc(ref Message m)
        {
            // The default painting runs first, so the custom outline is drawn over the standard
            // frame and is not painted over by it.
            base.WndProc(ref m);
            if (m.Msg == WM_NCPAINT)
            {
                IntPtr hdc = GetWindowDC(Handle);
                using (Graphics graphics = Graphics.FromHdc(hdc))
                {
                    Color borderColor = Color.SteelBlue;
                    using Pen pen = new(borderColor);
                    graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
                // The window's device context is given back once the frame is drawn.
                _ = ReleaseDC(Handle, hdc);
            }
        }
    }
}
