using System;
using ZalriRex;
using NSVLibUtils;
using NSVJigPolyline;

#if !_ZWCAD
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
#else
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Colors;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using Polyline = ZwSoft.ZwCAD.DatabaseServices.Polyline;
#endif

using NSVLIBConstants.Enums;

namespace GardaVik.WallSoffit
{
    public class WallDefiner
    {
        readonly Document _doc;
        readonly NSVLIBConstants.Enums.Unit _unit;
        readonly bool enableShowForm;
        public bool ShowForm { get; protected set; }

        public WallDefiner(NSVLIBConstants.Enums.Unit unit, bool enableShowForm = false)
        {
            _unit = unit;
            _doc = Application.DocumentManager.MdiActiveDocument;
            this.enableShowForm = enableShowForm;
        }
        public Polyline DefineAlignedWall(bool mustClose = true)
        {
            ShowForm = false;
            Database db = _doc.Database;
            ZalriRex.Polyline defineingPl = new ZalriRex.Polyline();
            PromptPointOptions ppo = new PromptPointOptions("\nSetect wall first corner or use");
            if (enableShowForm) ppo.Keywords.Add("Show", "Show", "Show form");
            ppo.Keywords.Add("Rectangle");
            ppo.AppendKeywordsToMessage = true;
            PromptPointResult ppr = _doc.Editor.GetPoint(ppo);
            if (ppr.Status == PromptStatus.OK)
            {
                try
                {
                    CreateAlignedWall jigger = new CreateAlignedWall(_unit, mustClose);
                    jigger.FixStartPoint(ppr.Value);
                    var prog = jigger.Move();
                    if (prog == null || prog.NumberOfVertices == 1) throw new OperationCanceledException("Failed in creating walls");
                    defineingPl = new ZalriRex.Polyline(prog);

                    ObjectsUtils.DrawObjects(db, new ZalriRex.Polyline(defineingPl.Clone() as Polyline));

                }
                // A cancelled jig keeps its own exception.
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    throw new Exception("Error occured " + ex.Message);
                }
            }
            else if (ppr.Status == PromptStatus.Keyword)
            {
                if (ppr.StringResult == "Rectangle")
                {
                    var firstInterPoint = _doc.Editor.GetPoint(ppo);
                    if (firstInterPoint.Status != PromptStatus.OK) return null;
                    PromptCornerOptions pco = new PromptCornerOptions("\nSelect second corner", firstInterPoint.Value);
                    pco.UseDashedLine = true;
                    var secondInterPoint = _doc.Editor.GetCorner(pco);
                    if (secondInterPoint.Status != PromptStatus.OK) return null;
                    var fP = firstInterPoint.Value;
                    var sP = secondInterPoint.Value;
                    Point2d p1 = new Point2d(fP.X < sP.X ? fP.X : sP.X, fP.Y < sP.Y ? fP.Y : sP.Y);
                    Point2d p2 = new Point2d(fP.X > sP.X ? fP.X : sP.X, fP.Y > sP.Y ? fP.Y : sP.Y);
                    defineingPl.SetDatabaseDefaults();
                    defineingPl.AddVertexAt(0, p1, 0, 0, 0);
                    defineingPl.AddVertexAt(1, new Point2d(p2.X, p1.Y), 0, 0, 0);
                    defineingPl.AddVertexAt(2, p2, 0, 0, 0);
                    defineingPl.AddVertexAt(3, new Point2d(p1.X, p2.Y), 0, 0, 0);
                    defineingPl.Closed = true;
                    defineingPl.Layer = NSVLayers.NSVWall.ToString();
                    defineingPl.Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
                    defineingPl.LineWeight = LineWeight.ByLayer;

                    using (Transaction tsSt = db.TransactionManager.StartTransaction())
                    {
                        var cs = tsSt.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                        ZalriRex.Polyline cloned = new ZalriRex.Polyline(defineingPl.Clone() as Polyline);
                        cs.AppendEntity(cloned);
                        tsSt.AddNewlyCreatedDBObject(cloned, true);
                        tsSt.Commit();
                    }

                }
                else if (ppr.StringResult == "Show")
                {
                    ShowForm = true;
                    return null;
                }
                else return null;
            }
            else if (ppr.Status == PromptStatus.Cancel)
            {
                return null;
            }
            return defineingPl.Clone() as Polyline;
        }
        public Polyline DefineUnAlignedWall(bool mustClose = true)
        {
            ShowForm = false;
            try
            {
                Database db = _doc.Database;
                Polyline prog = new CreateUnAlignedWall(_unit, mustClose).Move();
                if (prog == null || prog.NumberOfVertices == 1)
                    throw new OperationCanceledException("Failed in creating walls");
                ZalriRex.Polyline defineingPl = new ZalriRex.Polyline(prog);
                ObjectsUtils.DrawObjects(db, new ZalriRex.Polyline(defineingPl.Clone() as Polyline));
                return defineingPl.Clone() as Polyline;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                throw new Exception("Error occured " + ex.Message);
            }
        }
    }
}
