/*
 * Gives a WinForms text box a one-pixel SteelBlue frame. After the default handling of each
 * non-client paint message, it draws a rectangle along the outer edge through the whole-window
 * device context, then releases that context.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class CustomBorderTextBox : TextBox
{
    private const int WM_NCPAINT = 0x85;
    [DllImport("user32.dll")]
    static extern IntPtr GetWindowDC(IntPtr hWnd);
    [DllImport("user32.dll")]
    static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
    protected override void WndProc(ref Message m)
    {
        // Default painting runs first, so the frame is drawn over it.
        base.WndProc(ref m);

        if (m.Msg == WM_NCPAINT)
        {
            IntPtr hdc = GetWindowDC(this.Handle);
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                Color borderColor = Color.SteelBlue;
                using (Pen pen = new Pen(borderColor))
                    g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
            // The window's device context is given back once the frame is drawn.
            ReleaseDC(this.Handle, hdc);
        }
    }

}
