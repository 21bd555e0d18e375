// Stand-in for the CAD host's colour API (Autodesk.AutoCAD.Colors): index and true colours.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByAci = 195, ByBlock = 193, ByColor = 194, ByLayer = 192, Foreground = 197, None = 200 }

    public class Color
    {
        private Color(ColorMethod m, short index, byte r, byte g, byte b) { ColorMethod = m; ColorIndex = index; Red = r; Green = g; Blue = b; }
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        /// <summary>
        /// For index colours this stub gives black, since only FromRgb sets the channels, while
        /// AutoCAD gives the palette colour of the index.
        /// </summary>
        public System.Drawing.Color ColorValue => System.Drawing.Color.FromArgb(Red, Green, Blue);
        public static Color FromColorIndex(ColorMethod m, short index)
        {
            if (index == 256) m = ColorMethod.ByLayer; else if (index == 0) m = ColorMethod.ByBlock;
            return new Color(m, m == ColorMethod.ByLayer ? (short)256 : m == ColorMethod.ByBlock ? (short)0 : index, 0, 0, 0);
        }
        public static Color FromRgb(byte r, byte g, byte b) => new Color(ColorMethod.ByColor, -1, r, g, b);
        public static Color FromColor(System.Drawing.Color c) => FromRgb(c.R, c.G, c.B);
        public override string ToString() => ColorMethod == ColorMethod.ByColor ? $"{Red},{Green},{Blue}" : ColorMethod == ColorMethod.ByLayer ? "BYLAYER" : ColorMethod == ColorMethod.ByBlock ? "BYBLOCK" : ColorIndex.ToString();
        public override bool Equals(object o) => o is Color c && c.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }
}
