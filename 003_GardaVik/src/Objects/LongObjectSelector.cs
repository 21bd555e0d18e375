using NSVLIBConstants.Enums;
using System.Collections.Generic;
using System.Linq;

#if !_ZWCAD
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Gile.AutoCAD.R20.Geometry;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
#else
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Gile.ZwCAD.R20.Geometry;
using Polyline = ZwSoft.ZwCAD.DatabaseServices.Polyline;
#endif


namespace GardaVik.Objects
{
    internal class LongObjectSelector
    {
        NSVLIBConstants.Enums.NSVObjects.ObjectType _objType;
        public LongObjectSelector(NSVLIBConstants.Enums.NSVObjects.ObjectType objType)
        {
            _objType = objType;
        }
        internal IEnumerable<Polyline> SelectObjects()
        {
            var Editor = Application.DocumentManager.MdiActiveDocument.Editor;
            using (var t = Editor.Document.Database.TransactionManager.StartOpenCloseTransaction())
            {
                SelectionFilter filter = new SelectionFilter(new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Operator, "<and"),
                    new TypedValue((int)DxfCode.Start, "LINE,LWPOLYLINE"),
                    new TypedValue((int)DxfCode.Operator, "<not"),
                    new TypedValue((int)DxfCode.LayerName, NSVLayers.NSVWall.ToString()),
                    new TypedValue((int)DxfCode.Operator, "not>"),
                    new TypedValue((int)DxfCode.Operator, "and>")
                });
                PromptSelectionOptions options = new PromptSelectionOptions
                {
                    AllowDuplicates = false,
                    RejectObjectsOnLockedLayers = false,
                    MessageForAdding = "\nSelect object as line/polyline:",
                    MessageForRemoval = "\nRemove object from list:"
                };
                PromptSelectionResult selection = Editor.GetSelection(options, filter);
                if (selection.Status != PromptStatus.OK)
                {
                    Editor.WriteMessage("\nCant create object from selected Line/Polyline!");
                    return null;
                }
                List<Polyline> polylines = new List<Polyline>();
                foreach (ObjectId id in selection.Value.GetObjectIds())
                {
                    Entity ent = t.GetObject(id, OpenMode.ForRead) as Entity;
                    Point2d start = default(Point2d);
                    Point2d end = default(Point2d);
                    if (ent is Polyline polyline)
                    {
                        if (polyline.NumberOfVertices != 2)
                        {
                            Editor.WriteMessage("\nobject polyline must have only two vertices!");
                            continue;
                        }
                        start = polyline.StartPoint.Convert2d();
                        end = polyline.EndPoint.Convert2d();
                    }
                    else if (ent is Line line)
                    {
                        start = line.StartPoint.Convert2d();
                        end = line.EndPoint.Convert2d();
                    }
                    Polyline newP = new Polyline();
                    newP.AddVertexAt(0, start, 0, 0, 0);
                    newP.AddVertexAt(1, end, 0, 0, 0);
                    polylines.Add(newP);
                }
                t.Commit();
                if (polylines.Count == 0) return null;
                return polylines;
            }

        }
    }
}
