/*
 * Lets the user draw a column as a rectangle: two picked corners become a closed four-vertex
 * polyline aligned with the axes. When enabled, the Show keyword returns null with showForm set
 * instead of a shape, and any other failed prompt returns null with status Error.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace GardaVik.Column
{
    internal class ColumnCreator
    {
        public static Polyline CreateColumn(out PromptStatus status, bool _enableShowForm, out bool showForm)
        {
            showForm = false;
            status = PromptStatus.Error;
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointOptions ppo = new ("\nEnter first corner:");
            if (_enableShowForm)
            {
				ppo.Keywords.Add("Show", "Show", "Show Form");
				ppo.AppendKeywordsToMessage = true;
				ppo.Keywords[0].Enabled = true;
			}
            ppo.AppendKeywordsToMessage = true;
            PromptPointResult ppr = editor.GetPoint(ppo);

            if (ppr.Status == PromptStatus.Keyword)
            {
                showForm = true;
                status = PromptStatus.Keyword;
                return null;
            }
            else if (ppr.Status != PromptStatus.OK)
			{
                status = PromptStatus.Error;
                return null;
			}

			Point3d p1 = ppr.Value;
			// The second prompt rubber-bands a dashed rectangle from the first corner.
			PromptCornerOptions pco = new PromptCornerOptions("\nEnter second corner: ", p1);
			pco.UseDashedLine = true;
			PromptPointResult ppr2 = editor.GetCorner(pco);
			if (ppr2.Status != PromptStatus.OK)
			{
                status = PromptStatus.Error;
                return null;
			}
			Point3d p2 = ppr2.Value;
			// Corners are ordered so the first vertex is lower-left whatever order they were
			// picked in; for example, p1 (5,1) and p2 (2,4) give (2,1), (5,1), (5,4), (2,4). Only
			// X and Y are used.
			Point2d firstPoint = new ((p1.X < p2.X ? p1.X : p2.X), (p1.Y < p2.Y ? p1.Y : p2.Y));
            Point2d lastPoint = new ((p1.X > p2.X ? p1.X : p2.X), (p1.Y > p2.Y ? p1.Y : p2.Y));
            Polyline pl = new();
            pl.AddVertexAt(0, firstPoint, 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(lastPoint.X, firstPoint.Y), 0, 0, 0);
            pl.AddVertexAt(2, lastPoint, 0, 0, 0);
            pl.AddVertexAt(3, new Point2d(firstPoint.X, lastPoint.Y), 0, 0, 0);
            pl.Closed = true;
			status = PromptStatus.OK;
			return pl;
        }
    }
}
