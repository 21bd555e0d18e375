/*
 * Collects the object ids of block references inside a rectangle that the user picks. The user
 * chooses one block at a time, and every reference with the same name that lies fully inside the
 * rectangle is gathered. The constructor asks for two corners, runs a crossing selection of
 * inserts that it only checks for an error, and then passes the corners to the collection loop.
 * Each round of that loop prompts for a block, selects its same-named references in the window,
 * hides them and adds them to a running list.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Form = System.Windows.Forms.Form;
using System.Windows.Forms;
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using NSVLibUtils;

namespace GeneralEngineering
{
    public class SelectBlockobjId
    {
        Document _doc;
        Database _db;
        Editor _ed;
        /// <summary>
        /// Holds the two picked corners: index 0 is the first pick and index 1 is the opposite
        /// corner.
        /// </summary>
        Point3dCollection _windowPoint;

        /// <summary>
        /// Result for callers. It stays an empty collection if the corner prompts are abandoned,
        /// becomes null when the crossing selection reports Error, and otherwise holds the ids
        /// gathered by the pick loop.
        /// </summary>
        public ObjectIdCollection BlkobjectIds = new ObjectIdCollection();
        /// <summary>
        /// Set to true only when either corner prompt ends without a point.
        /// </summary>
        public bool isNull = false;
        public SelectBlockobjId(Document doc)
        {
            try
            {
                _doc = doc;
                _db = doc.Database;
                _ed = doc.Editor;
                Point3dCollection windowpoint = CornerPoints(doc);
                if (windowpoint == null)
                {
                    isNull = true;
                    return;
                }
                _windowPoint = windowpoint;
                // Only the Error status of this crossing selection of inserts matters here; the
                // ids it selects are not kept.
                SelectionFilter filter = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "INSERT") });
                PromptSelectionResult res = _ed.SelectCrossingWindow(windowpoint[0], windowpoint[1], filter);
                if (res.Status == PromptStatus.Error)
                {
                    BlkobjectIds = null;
                    return;
                }
                BlkobjectIds = CreateBlkObjIDCollection(_windowPoint);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Repeats single-block picks and appends each round's ids to one collection, which is
        /// returned when the loop ends.
        /// </summary>
        private ObjectIdCollection CreateBlkObjIDCollection(Point3dCollection windowPoint)
        {
            ObjectIdCollection objectIds = new ObjectIdCollection();
            try
            {
                // Enter ends the loop through the empty-set path. Esc, a failed read or a failed
                // window selection returns null. Both paths, and an error, show every collected
                // block again.
                while (true)
                {
                    SelectionSet selectionSet = CreateSelectionSet(windowPoint);
                    if (selectionSet == null)
                    {
                        Show(objectIds, true);
                        return objectIds;
                    }
                    else if(selectionSet.Count == 0)
                    {
                        break;
                    }
                    ObjectIdCollection TempIds = new ObjectIdCollection(selectionSet.GetObjectIds());
                    // Each round's blocks are hidden at once, so they drop off the screen while
                    // the next block is chosen.
                    Show(TempIds, false);
                    foreach (ObjectId objid in TempIds)
                    {
                        objectIds.Add(objid);
                    }
                }
                Show(objectIds, true);
                return objectIds;
            }
            catch (System.Exception)
            {
                Show(objectIds, true);
                throw;
            }
        }

        /// <summary>
        /// Prompts for one block and returns a window selection of every insert with that block's
        /// name inside the rectangle. It returns an empty set on Enter, and null on Esc or when the
        /// picked object cannot be read.
        /// </summary>
        private SelectionSet CreateSelectionSet(Point3dCollection windowPoint)
        {
            try
            {
                PromptEntityOptions entityOptions = new PromptEntityOptions("\nSelect Blocks");
                entityOptions.SetRejectMessage("\nNot a valid object type");
                entityOptions.AddAllowedClass(typeof(BlockReference), true);
                // AllowNone lets Enter end the prompt with status None instead of prompting again.
                entityOptions.AllowNone = true;

                PromptEntityResult entityResult = _ed.GetEntity(entityOptions);
                if (entityResult.Status == PromptStatus.Cancel)
                {
                    return null;
                }
                if (entityResult.Status == PromptStatus.None)
                {
                    return SelectionSet.FromObjectIds(new ObjectId[] { });
                }
                using (OpenCloseTransaction transaction = _db.TransactionManager.StartOpenCloseTransaction())
                {
                    string BlockName;
                    try
                    {
                        var block = transaction.GetObject(entityResult.ObjectId, OpenMode.ForRead) as BlockReference;
                        BlockName = block.TrueName();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {
                        _ed.WriteMessage($"Casting Issue {e.Message}");
                        return null;
                    }

                    // Matches entity type insert plus the name taken from the picked block, so
                    // only references to that same block are returned.
                    TypedValue[] filterBlockName = new TypedValue[2];
                    filterBlockName.SetValue(new TypedValue((int)DxfCode.Start, "insert"), 0);
                    filterBlockName.SetValue(new TypedValue((int)DxfCode.BlockName, BlockName), 1);
                    SelectionFilter filter = new SelectionFilter(filterBlockName);
                    // Saves the current view corners before zooming, so the view can be restored
                    // after the selection.
                    var screenposition = ScreenSize.GetScreenCoordinate(_doc);
                    var firstPoint = windowPoint[0];
                    var secondPoint = windowPoint[1];

                    object acadObject = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                    // ZoomWindow is called by late binding on the COM application object. The view
                    // is zoomed to the rectangle first because window selection works on what is
                    // displayed.
                    acadObject.GetType().InvokeMember("ZoomWindow", System.Reflection.BindingFlags.InvokeMethod, null, acadObject, new object[] { new double[] { firstPoint.X, firstPoint.Y, 0 }, new double[] { secondPoint.X, secondPoint.Y, 0 } });
                    PromptSelectionResult selectionSetBlocks = _ed.SelectWindow(firstPoint, secondPoint, filter);
                    firstPoint = screenposition[0];
                    secondPoint = screenposition[1];
                    // Restores the view to the corners that ScreenSize.GetScreenCoordinate
                    // returned.
                    acadObject.GetType().InvokeMember("ZoomWindow", System.Reflection.BindingFlags.InvokeMethod, null, acadObject, new object[] { new double[] { firstPoint.X, firstPoint.Y, 0 }, new double[] { secondPoint.X, secondPoint.Y, 0 } });
                    transaction.Commit();
                    return selectionSetBlocks.Value;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets Visible to the given flag for every id inside one write transaction: false hides,
        /// true restores. QueueForGraphicsFlush queues a redraw so the change appears while the
        /// command is still running.
        /// </summary>
        private void Show(ObjectIdCollection objIDs, bool condition)
        {
            using (Transaction transaction = _db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objID in objIDs)
                {
                    var ToBeHiddenObj = transaction.GetObject(objID, OpenMode.ForWrite) as Entity;
                    ToBeHiddenObj.Visible = condition;
                }
                _db.TransactionManager.QueueForGraphicsFlush();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Asks for a first point and then a rubber-band corner anchored at it. Any status other
        /// than OK on either prompt, such as Esc, gives null; otherwise it returns the two points
        /// in pick order.
        /// </summary>
        private Point3dCollection CornerPoints(Document doc)
        {
            Editor ed = doc.Editor;
            PromptPointOptions ppo = new PromptPointOptions("Pick first corner of area you want to get LOM");
            PromptPointResult ppr = ed.GetPoint(ppo);
            if (ppr.Status != PromptStatus.OK)
            {
                return null;
            }
            Point3d point1 = ppr.Value;
            PromptCornerOptions pco = new PromptCornerOptions("pick second corner of area you want to get LOM", point1);
            PromptPointResult ppr1 = ed.GetCorner(pco);
            if (ppr1.Status != PromptStatus.OK)
            {
                return null;
            }
            Point3d point2 = ppr1.Value;

            Point3dCollection points = new Point3dCollection();
            points.Add(point1);
            points.Add(point2);
            return points;
        }
    }
}
