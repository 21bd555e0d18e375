/*
 * Provides view helpers for the active document. ZoomWin centres the view on a window. ZoomExtents
 * either fits one entity's extents through ZoomWin or calls the application's own zoom extents.
 * GetCurrentViewSize and GetScreenCoordinate read the visible area from system variables, and
 * ZoomOut enlarges the current view tenfold around its centre.
 */
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using ZalriRex;



namespace SprinklerCoverage
{
    public class Zoom
    {
        /// <summary>
        /// set the current view around the window between min and max
        /// </summary>
        public static void ZoomWin(Point3d min, Point3d max)
        {
            var pt1 = new Point2d(min.X, min.Y);
            var pt2 = new Point2d(max.X, max.Y);

            // The view is twice the window in each direction, so the window fills the middle half.
            // For example, min (0,0) and max (10,4) give centre (5,2), width 20 and height 8.
            ViewTableRecord view = new ViewTableRecord
            {
                CenterPoint = pt1 + ((pt2 - pt1) / 2.0),
                Height = (pt2.Y - pt1.Y) * 2,
                Width = (pt2.X - pt1.X) * 2
            };


            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ed.SetCurrentView(view);
        }




        public static void ZoomExtents(Entity ent = null)
        {
            if (ent == null)
            {
                // The COM application object is reached through late binding, so errors in this
                // call appear only at run time.
                dynamic acApplication = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                acApplication.ZoomExtents();
                return;
            }

            // Z is dropped in ZoomWin, so only the plan extents matter.
            Extents3d ex = ent.GeometricExtents;
            var min = ex.MinPoint;
            var max = ex.MaxPoint;
            ZoomWin(min, max);



        }





        public static Point2d GetCurrentViewSize()
        {
            double height = (double)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWSIZE");
            Point2d screenSize = (Point2d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("SCREENSIZE");
            // VIEWSIZE is the view height, and the width scales it by the screen's pixel aspect.
            // For example, 100 on a 1600 by 900 screen gives a width of about 177.8.
            return new Point2d(height * (screenSize.X / screenSize.Y), height);

        }



        public static Point3dCollection GetScreenCoordinate(Document dwg)
        {
            //Get screen size and center point
            var acCurSpaceSize = GetCurrentViewSize();
            var boundX = acCurSpaceSize.X;
            var boundY = acCurSpaceSize.Y;
            // to get the current UCS
            Point3d screenCenter = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR")).TransformBy(dwg.Editor.CurrentUserCoordinateSystem);

            //Get display corners
            Point3d LLCorner = new Point3d(screenCenter.X - boundX / 2.0, screenCenter.Y - boundY / 2.0, 0);
            // VIEWCTR is stored in UCS coordinates, so it is transformed by the UCS matrix first.
            // The corners then lie half the view size either side of the centre, with Z set to 0.
            Point3d URCorner = new Point3d(screenCenter.X + boundX / 2.0, screenCenter.Y + boundY / 2.0, 0);


            Point3dCollection newViewport = new Point3dCollection();
            // Lower-left goes first and upper-right second, and callers depend on that order.
            newViewport.Add(LLCorner);
            newViewport.Add(URCorner);
            return newViewport;
        }



        public static void ZoomOut() //zoom out view by factor of 10
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                ViewTableRecord view = ed.GetCurrentView();

                // Both sizes are scaled while the centre is unchanged, so ten times the distance
                // per axis becomes visible.
                view.Height *= 10;
                view.Width *= 10;
                ed.SetCurrentView(view);
                trans.Commit();
            }
        }
                
    }
}
