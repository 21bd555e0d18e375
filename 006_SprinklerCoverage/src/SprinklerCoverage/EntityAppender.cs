/*
 * Draws a pendent sprinkler's graphics into the drawing database and, when hatch merging is on,
 * fuses its coverage hatch with the hatches already inside the same wall. Append draws the info,
 * the bounding box and the area to cover. If the sprinkler has a covered region, it either keeps
 * its hatch or gets the outline of the enclosing wall from FindPolylineWall, selects the hatches
 * crossing that outline, unites their regions into the covered region, erases them and draws one
 * new hatch. The collected ids then go to the bottom of the current space's draw order.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Gile.AutoCAD.R20.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using NSVLibUtils.Bahrani;
using ZalriRex;
using SprinklerCoverage.Sprinkler;
using System;
using System.Windows.Forms;

namespace SprinklerCoverage
{
    public class EntityAppender
    {
        private Database _db;

        /// <summary>
        /// Captured once, when the appender is built; FindPolylineWall searches walls through this
        /// document's editor and database, while Append gets its editor from the document that owns
        /// _db.
        /// </summary>
        private Document _doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        public EntityAppender(Database db)
        {
            _db = db;
        }

        public void Append (PendentSprinkler sprinkler)
        {
            try
            {
                // Append starts no transaction of its own, so the caller must have one open; every
                // GetObject call and the erase below run inside it.
                Transaction transaction = _db.TransactionManager.TopTransaction;
                Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(_db).Editor;

                ObjectsUtils.DrawObjects(_db, sprinkler.Info);

                ObjectsUtils.DrawObjects(_db, sprinkler.BoundingBox);

                // Ids of entities to push beneath everything else; the coverage hatch, or the
                // merged hatch that replaces it, is added to this set further down.
                ObjectIdCollection areaToCoverObjectIds = ObjectsUtils.DrawObjects(_db, sprinkler.ActualAreaToCover);

                if (sprinkler.CoveredRegion != null)
                {
                    ObjectsUtils.DrawObjects(_db, sprinkler.CoveredHatch);


                    if (InputData.MergeHatches)
                    {
                        // Empty when no wall polyline encloses the sprinkler; then nothing is
                        // merged and the covered hatch id is not added to the draw-order list.
                        var boundariesPoints = FindPolylineWall(sprinkler.Position);

                        if (boundariesPoints.Count > 0)
                        {
                            SelectionFilter selectionFilter = new SelectionFilter(new TypedValue[]
                            {
                                new TypedValue((int)DxfCode.Start, "HATCH"),
                                new TypedValue((int)DxfCode.LayerName, NSVLayers.NSVLayout.ToString()),
                                new TypedValue((int)DxfCode.Color, 150),
                            });

                            // Only hatches that cross the wall outline and match the layer and
                            // color in the filter are picked, so hatches in other rooms stay
                            // separate.
                            var result = editor.SelectCrossingPolygon(boundariesPoints, selectionFilter);

                            if (result.Status == PromptStatus.OK)
                            {
                                // Gathers the union of every selected hatch's boundary regions
                                // before it is joined with the sprinkler's own covered region.
                                ZalriRex.Region hatchesToAdd = new ZalriRex.Region();

                                foreach (ObjectId objectId in result.Value.GetObjectIds())
                                {
                                    ZalriRex.Hatch hatch = new ZalriRex.Hatch(transaction.GetObject(objectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Hatch);

                                    if (hatch != null)
                                    {
                                        var curves = hatch.GetBoundary();

                                        DBObjectCollection collection = new DBObjectCollection();

                                        foreach (Curve curve in curves)
                                        {
                                            collection.Add(curve);
                                        }

                                        var regions = Autodesk.AutoCAD.DatabaseServices.Region.CreateFromCurves(collection);

                                        foreach (Autodesk.AutoCAD.DatabaseServices.Region region in regions)
                                        {
                                            // Each region is cloned before the union so the
                                            // wrapper never holds the temporary region built from
                                            // the boundary curves, which is disposed after it.
                                            hatchesToAdd.BooleanOperation(BooleanOperationType.BoolUnite, new ZalriRex.Region(region.Clone() as Autodesk.AutoCAD.DatabaseServices.Region));
                                            region.Dispose();
                                        }

                                        // The boundary curves were only needed to build the
                                        // regions, so they are disposed once every region has been
                                        // united.
                                        foreach (Curve curve in curves)
                                        {
                                            curve.Dispose();
                                        }
                                    }
                                }
                                sprinkler.CoveredRegion.BooleanOperation(BooleanOperationType.BoolUnite, hatchesToAdd);

                                // The old hatches are erased only after their outlines have been
                                // absorbed, so the single hatch drawn next stands in for all of
                                // them.
                                foreach (ObjectId objectId in result.Value.GetObjectIds())
                                {
                                    ZalriRex.Hatch hatch = new ZalriRex.Hatch(
                                        transaction.GetObject(objectId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Hatch);
                                    if (hatch != null)
                                    {
                                        hatch.Erase();
                                    }
                                }

                                Autodesk.AutoCAD.DatabaseServices.Hatch hatchToDraw = sprinkler.CoveredRegion.ToHatch(150, 60);
                                // Uses the layer the selection filter looks for, so a later
                                // sprinkler in the same wall can pick up this merged hatch and
                                // extend it.
                                hatchToDraw.Layer = NSVLayers.NSVLayout.ToString();

                                areaToCoverObjectIds.Add(ObjectsUtils.DrawObjects(_db, hatchToDraw)[0]);
                            }
                        }
                    }
                    else
                    {
                        // Without merging, the covered hatch drawn above is sent to the bottom
                        // unchanged.
                        areaToCoverObjectIds.Add(sprinkler.CoveredHatch.ObjectId);
                    }
                }

                if (areaToCoverObjectIds.Count > 0)
                {
                    try
                    {
                        BlockTableRecord blockTableRecord = transaction.GetObject(_db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                        DrawOrderTable drawOrderTable = transaction.GetObject(blockTableRecord.DrawOrderTableId,
                            OpenMode.ForWrite) as DrawOrderTable;

                        // Moving these ids to the bottom lets the info and bounding box drawn
                        // earlier show over the coverage fill.
                        drawOrderTable.MoveToBottom(areaToCoverObjectIds);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Exception in draw order table " + ex.Message);
                        // The error is shown and rethrown, so the outer handler also reports it
                        // and the caller still sees the failure.
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception in entity appender " + ex.Message + ex.InnerException?.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Gathers into one collection the vertices of each wall-layer lightweight polyline that
        /// contains the position. If several contain it, their vertices are joined one after
        /// another. The result is empty when none contains it or the selection fails.
        /// </summary>
        private Point3dCollection FindPolylineWall(Point3d position)
        {
            SelectionFilter selectionFilter = new SelectionFilter(new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, NSVLayers.NSVWall.ToString())
            });

            Editor editor = _doc.Editor;
            Transaction transaction = _doc.Database.TransactionManager.TopTransaction;

            PromptSelectionResult result = editor.SelectAll(selectionFilter);

            Point3dCollection boundariesPoints = new Point3dCollection();

            if (result.Status == PromptStatus.OK)
            {
                foreach (ObjectId objectId in result.Value.GetObjectIds())
                {
                    ZalriRex.Polyline polyline = new ZalriRex.Polyline(transaction.GetObject(objectId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Polyline);

                    if (Check.IsPointInside(polyline, position))
                    {
                        for (int i = 0; i < polyline.NumberOfVertices; i++)
                        {
                            boundariesPoints.Add(polyline.GetPoint3dAt(i));
                        }
                    }
                }
            }
            return boundariesPoints;
        }
    }
}
