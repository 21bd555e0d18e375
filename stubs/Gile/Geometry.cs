// Stand-in for the Gile.AutoCAD.R20.Geometry extension methods (not served): only the members the parts call.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Gile.AutoCAD.R20.Geometry
{
    public static class PolylineExtensions
    {
        /// <summary>Area centroid of the closed outline, arcs included.</summary>
        public static Point3d Centroid(this Polyline pl)
        {
            using (var r = (Region)Region.CreateFromCurves(new DBObjectCollection { pl })[0])
            {
                var c = r.Centroid2d();
                return new Point3d(c.X, c.Y, pl.Elevation);
            }
        }
    }
}
