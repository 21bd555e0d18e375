using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GardaVik.Objects
{
    /// <summary>
    /// TextBox that paints a one-pixel SteelBlue frame over its non-client area after the default
    /// painting.
    /// </summary>
    public class CustomBorderTextBox : TextBox
    {
        private const int WM_NCPAINT = 0x85;

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);

        protected override void WndProc(ref Message m)
        {
            // Default painting runs first so the frame is drawn on top of the native border rather
            // than under it.
            base.WndProc(ref m);
            if (m.Msg == WM_NCPAINT)
            {
                using Graphics graphics = Graphics.FromHdc(GetWindowDC(Handle));
                Color borderColor = Color.SteelBlue;
                graphics.DrawRectangle(new Pen(borderColor), 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
