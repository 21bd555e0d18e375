/*
 * Turns a user's pick into a list of closed rectangular column outlines. SelectRawColumns prompts
 * for one entity. A polyline pick goes to SelectRawPolylines, which checks that it is closed and,
 * if the user answers Yes in SelectSimilarColumns, gathers same-layer polylines with matching
 * segment lengths. A block pick goes through a nested pick and SelectBlockForm, then yields either
 * every reference with the chosen name (found at top level or by exploding nested references) or
 * one box from BlockBoundingBox. Each outline is an axis-aligned rectangle built from extents, and
 * a null result means no outline was produced.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NSVLibUtils;
using NSVLibUtils.Forms;
using AcSweeper.Core;
using ZalriRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
namespace GardaVik.Column
{
    internal static class BlockSelector
    {
        /// <summary>
        /// Returns null with status Keyword and showForm true when Show is chosen, and null with
        /// status Error after a cancelled pick or a dismissed form; status is set to OK only on the
        /// block path.
        /// </summary>
        public static List<ZalriRex.Polyline> SelectRawColumns(out PromptStatus status, bool enableshowForm, out bool showForm, string objectMessage = "column")
        {
            showForm = false;
            status = PromptStatus.None;
            List<ZalriRex.Polyline> polyLines = new List<ZalriRex.Polyline>();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityOptions peo = new PromptEntityOptions($"\nSelect a {objectMessage} or:");
            // The Show keyword is offered only when the caller enables it, so a Keyword result
            // below can arise only then.
            if (enableshowForm)
            {
                peo.Keywords.Add("Show", "Show", "Show form");
                peo.AppendKeywordsToMessage = true;
                peo.Keywords[0].Enabled = true;
            }
            // AutoCAD requires the reject message to be set before AddAllowedClass; the true flags
            // accept only these exact classes, not derived ones.
            peo.SetRejectMessage("\nOnly LWPOLYLINE and BLOCK accepted!");
            peo.AddAllowedClass(typeof(ZalriRex.Polyline), true);
            peo.AddAllowedClass(typeof(BlockReference), true);

            PromptEntityResult selectionResult = ed.GetEntity(peo);
            if (selectionResult.Status == PromptStatus.Keyword)
            {
                status = PromptStatus.Keyword;
                showForm = true;
                return null;
            }
            else if (selectionResult.Status != PromptStatus.OK)
            {
                status = PromptStatus.Error;
                return null;
            }
            using (OpenCloseTransaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Entity entity = tr.GetObject(selectionResult.ObjectId, OpenMode.ForRead) as Entity;
                if (entity is Polyline polyLine)
                {
                    // The wrapped pick is handed on, and SelectRawPolylines asks about similar
                    // polylines and returns the rectangles.
                    polyLines = BlockSelector.SelectRawPolylines(new ZalriRex.Polyline(polyLine));
                    if (polyLines.Count > 0)
                        return polyLines;
                }
                else if (entity is BlockReference blkRef)
                {

                    // Reuses the first pick point without prompting again, so the entity found is
                    // the nested one under that same point inside the block.
                    PromptNestedEntityOptions nestedPeo = new PromptNestedEntityOptions("");
                    nestedPeo.UseNonInteractivePickPoint = true;
                    nestedPeo.NonInteractivePickPoint = selectionResult.PickedPoint;
                    PromptNestedEntityResult pneRes = ed.GetNestedEntity(nestedPeo);
                    if (pneRes.Status != PromptStatus.OK)
                    {
                        return null;
                    }
                    // The form shows the nested pick and yields the chosen block name, the
                    // candidate ids and a transform.
                    SelectBlockForm selectForm = new SelectBlockForm(pneRes, "Select Block From Drawing", "Confirm Selection", "Block Selector");
                    selectForm.ShowDialog();
                    if (!selectForm.OK)
                    {
                        ed.WriteMessage($"\nNo {objectMessage} selected!");
                        status = PromptStatus.Error;
                        return null;
                    }
                    // Stays ObjectId.Null if no listed id is a reference whose Name equals the
                    // chosen name.
                    ObjectId bkRef = ObjectId.Null;
                    if (selectForm.ObjectIds != null)
                    {
                        if (selectForm.ObjectIds.Count > 0)
                        {
                            foreach (ObjectId id in selectForm.ObjectIds)
                            {
                                BlockReference blockReference = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                                if (blockReference != null && blockReference.Name == selectForm.SelectedBlockName)
                                {
                                    bkRef = id;
                                    break;
                                }
                            }
                        }
                        // Yes searches the whole drawing by true name; when nothing matches, the
                        // null result falls back to the empty list, so the count check below
                        // returns null.
                        if (BlockSelector.SelectSimilarColumns(ed))
                        {
                            polyLines = BlockSelector.SelectSimilarBlockColumns(selectForm.SelectedBlockName) ?? polyLines;
                        }
                        else
                        {
                            try
                            {
                                // Builds one outline from the chosen reference using the form's
                                // transform; any exception ends the command with null.
                                Polyline pl = BlockBoundingBox.StandardPolylineCreator(tr, bkRef, selectForm.Transform);
                                if(pl != null)
                                    polyLines.Add(new ZalriRex.Polyline(pl));
                            }
                            catch (Exception)
                            {
                                ed.WriteMessage($"\nError while creating a single bounding box for {objectMessage}!");
                                return null;
                            }
                        }
                    }
                    if (polyLines.Count > 0)
                    {
                        status = PromptStatus.OK;
                        return polyLines;
                    }
                }
                // Reached only when no outline has been returned.
                tr.Commit();
            }
            return null;
        }

        private static List<ZalriRex.Polyline> SelectRawPolylines(ZalriRex.Polyline selectedPolyline)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (OpenCloseTransaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                List<ZalriRex.Polyline> columns = new List<ZalriRex.Polyline>();
                // If the similar search yields nothing, the loop asks the Yes/No question again;
                // an open polyline leaves with an empty list, which makes SelectRawColumns return
                // null.
                while (true)
                {
                    if (!BlockSelector.IsSelectedPolylineValid(selectedPolyline))
                    {
                        ed.WriteMessage("\nSelected polyline must be a closed polyline!");
                        break;
                    }
                    //select similar polylines, optional
                    if (SelectSimilarColumns(ed))
                    {
                        // The pick itself has its own layer and lengths, so it is among the
                        // matches; each match is replaced by the rectangle of its extents.
                        List<ZalriRex.Polyline> similarColumns = GetSimilarColumnAsPolyline(selectedPolyline, ed, tr);
                        foreach (ZalriRex.Polyline similarColumn in similarColumns)
                        {
                            ZalriRex.Polyline column = StandardColumnCreator(similarColumn);
                            columns.Add(column);
                        }
                    }
                    else
                    {
                        ZalriRex.Polyline column = StandardColumnCreator(selectedPolyline);
                        columns.Add(column);
                    }
                    if(columns.Count > 0)
                        break;
                }
                return columns;
            }
        }
        /// <summary>
        /// A polyline counts as closed when its flag is set or when its first and last vertices
        /// coincide.
        /// </summary>
        private static bool IsSelectedPolylineValid(ZalriRex.Polyline selectedPolyline)
        {
            if (selectedPolyline.Closed)
                return true;
            if(selectedPolyline.GetPoint3dAt(0).Equals(selectedPolyline.GetPoint3dAt(selectedPolyline.NumberOfVertices-1)))
                return true;
            return false;
        }
        /// <summary>
        /// Creates a rectangular polyline based on the extents of the rawEntity.
        /// </summary>
        /// <param name="rawEntity"></param>
        /// <param name="transform">Entity transformation matrix. Usefull for entities within Blocks</param>
        /// <returns></returns>
        private static ZalriRex.Polyline StandardColumnCreator(Entity rawEntity, Matrix3d? transform = null)
        {

            // A transform can swap which corner holds the smaller coordinates, which is why the
            // ordering below is done after it.
            Extents3d rawExtents = rawEntity.GeometricExtents;
            Point3d minPoint = rawExtents.MinPoint;
            Point3d maxPoint = rawExtents.MaxPoint;
            if (transform != null)
            {
                minPoint = minPoint.TransformBy(transform.Value);
                maxPoint = maxPoint.TransformBy(transform.Value);
            }
            // Example: extents (0,0)-(4,2) under a 180° rotation about the origin become (0,0) and
            // (-4,-2), so firstPoint is (-4,-2) and lastPoint is (0,0).
            Point2d firstPoint = new Point2d((minPoint.X < maxPoint.X ? minPoint.X : maxPoint.X), (minPoint.Y < maxPoint.Y ? minPoint.Y : maxPoint.Y));
            Point2d lastPoint = new Point2d((minPoint.X > maxPoint.X ? minPoint.X : maxPoint.X), (minPoint.Y > maxPoint.Y ? minPoint.Y : maxPoint.Y));
            
            ZalriRex.Polyline pl = new ZalriRex.Polyline();
            
            // Vertices run bottom-left, bottom-right, top-right, top-left, so every outline starts
            // at its lower-left corner and runs counterclockwise.
            pl.AddVertexAt(0, firstPoint, 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(lastPoint.X, firstPoint.Y), 0, 0, 0);
            pl.AddVertexAt(2, lastPoint, 0, 0, 0);
            pl.AddVertexAt(3, new Point2d(firstPoint.X, lastPoint.Y), 0, 0, 0);
            pl.Closed = true;
            return pl;
        }

        private static List<ZalriRex.Polyline> GetSimilarColumnAsPolyline(ZalriRex.Polyline selectedPolyline, Editor ed, Transaction tr)
        {
            // The candidates are every LWPOLYLINE on the picked polyline's layer that SelectAll
            // returns.
            TypedValue[] filter =
                new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start,"LWPOLYLINE"),
                    new TypedValue((int)DxfCode.LayerName, selectedPolyline.Layer),

                };
            SelectionFilter selectionFilter = new SelectionFilter(filter);
            ObjectIdCollection idsWithinPolyline = new ObjectIdCollection(ed.SelectAll(selectionFilter).Value.GetObjectIds());

            List<ZalriRex.Polyline> similarColumns = new List<ZalriRex.Polyline>();
            foreach (ObjectId oid in idsWithinPolyline.Cast<ObjectId>().ToArray())
            {
                ZalriRex.Polyline curPoly = new ZalriRex.Polyline(tr.GetObject(oid, OpenMode.ForRead) as Polyline);
                if (!BlockSelector.IsColumnSimilar(curPoly, selectedPolyline))
                {
                    // The loop walks a copy, so removing from this collection skips no candidate;
                    // the returned list is built separately.
                    idsWithinPolyline.Remove(oid);
                    continue;
                }
                similarColumns.Add(curPoly);
            }
            return similarColumns;
        }
        private static bool IsColumnSimilar(ZalriRex.Polyline selectedPolyline, ZalriRex.Polyline samplePolyline)
        {
            // Similarity compares the total length and each segment length in order, within the
            // global point tolerance, so a copy whose start vertex or direction differs is not a
            // match.
            if (selectedPolyline.NumberOfVertices == samplePolyline.NumberOfVertices && Math.Abs(selectedPolyline.Length - samplePolyline.Length) <= Tolerance.Global.EqualPoint)
            {
                // Goes up to the last segment, so when both are closed the closing segment is
                // compared too; lengths along the curve also hold for arc segments.
                for (int j = 0; j < samplePolyline.NumberOfVertices - (selectedPolyline.Closed && samplePolyline.Closed ? 0 : 1); j++)
                {
                    // Example: a closed 4 by 2 rectangle has 4 vertices, length 12 and segments 4,
                    // 2, 4, 2; the same rectangle drawn from its top-left corner gives 2, 4, 2, 4
                    // and fails at j = 0.
                    if (Math.Abs((selectedPolyline.GetDistanceAtParameter(j + 1) - selectedPolyline.GetDistanceAtParameter(j)) - (samplePolyline.GetDistanceAtParameter(j + 1) - samplePolyline.GetDistanceAtParameter(j))) > Tolerance.Global.EqualPoint)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        private static bool SelectSimilarColumns(Editor ed)
        {
            // Yes is the default, so pressing Enter accepts it; cancelling, or any other result
            // that is not OK, counts as No.
            PromptKeywordOptions pso = new PromptKeywordOptions($"\nSelect Similar ?");
            pso.Keywords.Add("Yes");
            pso.Keywords.Add("No");
            pso.Keywords.Default = "Yes";
            PromptResult presult = ed.GetKeywords(pso);
            if (presult.Status != PromptStatus.OK)
                return false;
            if (presult.StringResult == "Yes")
                return true;
            return false;
        }
        private static List<ZalriRex.Polyline> SelectSimilarBlockColumns(string blkName)
        {
            List<ZalriRex.Polyline> bravotraPolylines = new();
            TypedValue[] typedValues = new TypedValue[1] {
                new TypedValue((int)DxfCode.Start, "INSERT")
            };
            SelectionFilter sf = new SelectionFilter(typedValues);
            // Every block reference returned by SelectAll is checked, not only those near the
            // pick.
            PromptSelectionResult res = Application.DocumentManager.MdiActiveDocument.Editor.SelectAll(sf);
            if (res.Status == PromptStatus.OK)
            {
                using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in res.Value.GetObjectIds())
                    {
                        // Opened for read only; the outline comes from the whole reference's
                        // extents in world coordinates.
                        BlockReference blockReference = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                        // A top-level match is boxed whole; only references that do not match are
                        // searched inside for nested matches.
                        if (blockReference.TrueName() == blkName)
                        {
                            bravotraPolylines.Add(StandardColumnCreator(blockReference));
                            continue;
                        }

                        List<ZalriRex.Polyline> listColumnFromNestedRef = NestedBoundingBox(blockReference, blkName, tr);
                        if(listColumnFromNestedRef.Count > 0)
                            bravotraPolylines.AddRange(listColumnFromNestedRef);
                    }
                    tr.Commit();
                }
            }
            // Null rather than an empty list signals that nothing matched.
            if (bravotraPolylines.Count > 0)
                return bravotraPolylines;
            else
                return null;
        }
        private static List<ZalriRex.Polyline> NestedBoundingBox(BlockReference blkRefToProcess, string blkName, Transaction tr)
        {
            List<ZalriRex.Polyline> bravotraPolylines = new();
            using (DBObjectCollection ents = new DBObjectCollection())
            {
                // Explode returns copies transformed by the reference's placement, so each level
                // of recursion composes the parent transforms and nested boxes come out in world
                // coordinates.
                blkRefToProcess.Explode(ents);
                foreach (DBObject obj in ents)
                {
                    BlockReference br;
                    if ((br = obj as BlockReference) != null)
                    {
                        // Nested matches compare the true name, as top level ones do.
                        if (br.TrueName() == blkName)
                        {
                            bravotraPolylines.Add(StandardColumnCreator(br));
                            continue;
                            
                        }
                        // A nested reference that does not match is searched one level further
                        // down.
                        bravotraPolylines.AddRange(NestedBoundingBox(br, blkName, tr));
                    }
                }
                // The exploded copies are not freed with the collection.
                foreach (DBObject obj in ents) obj.Dispose();
            }
            return bravotraPolylines;
        }
    }

}
