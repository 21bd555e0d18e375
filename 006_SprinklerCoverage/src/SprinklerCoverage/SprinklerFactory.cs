/*
 * Builds the list of pendent sprinklers for one room, starting from a single picked block.
 * SelectOnScreen asks for a sprinkler and finds the walls around its position, letting the user
 * draw them if that search throws. CreateList then zooms to the room and collects every insert of
 * the same block inside the wall polygon. Each insert becomes a PendentSprinkler sharing that
 * outline, and every sprinkler is given the full list as neighbours. GetBlockRef and CreateList
 * need an open top transaction, while GetSprinklersInPolyline runs its own open-close transaction
 * and may move inserts to Z = 0 after asking.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SprinklerCoverage.Sprinkler;
using System;
using System.Collections.Generic;

using NSVLibUtils;
using System.Windows.Forms;
using ZalriRex;

using Design_Assistant;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SprinklerCoverage
{
    public class SprinklerFactory
    {
        public static List<PendentSprinkler> SelectOnScreen()
        {
            // GetBlockRef returns null when the prompt is cancelled, so a cancelled pick ends the
            // command with the exception below.
            BlockReference sprinklerBlock = GetBlockRef(); //wait for sprinkler selection

            if (sprinklerBlock is null)
            {
                throw new Exception("sprinkler block reference is null");

            }
            ZalriRex.Polyline roomPolyline = new ZalriRex.Polyline();

            try
            {
                roomPolyline = new ZalriRex.Polyline(FindWallsAndSoffit.GetWallsAndSoffitbyClick(sprinklerBlock.Position));
            }
            catch (Exception)
            {


                // Any failure of the click-based wall search is caught here and the user draws the
                // room instead.
                ZalriRex.Polyline? _roomPolyline = RoomWalls.Create();
                if (_roomPolyline is null)
                {
                    return null;
                }
                roomPolyline = new ZalriRex.Polyline(_roomPolyline);
            }

            // The picked sprinkler only carries the outline and block into CreateList, and the
            // returned list can include the picked block again when it lies inside the polygon.
            List<PendentSprinkler>? sprinklers = CreateList(new PendentSprinkler(roomPolyline, sprinklerBlock));

            // Each sprinkler receives the whole list, and that list contains the sprinkler itself.
            foreach (PendentSprinkler sprinkler in sprinklers)
            {
                sprinkler.SetNeighbours(sprinklers);
            }

            return sprinklers;
        }



        private static BlockReference? GetBlockRef()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The transaction is taken from the caller rather than started, so the block returned
            // below belongs to the caller's transaction.
            Transaction tr = ed.Document.Database.TransactionManager.TopTransaction;
            if (tr is null)
            {
                throw new Exception("opperation must be in transaction scope!");

            }
            PromptEntityOptions op = new PromptEntityOptions("\nSelect sprinkler:");

            // AutoCAD requires the reject message to be set before AddAllowedClass. The true
            // argument asks for an exact class match, so types derived from BlockReference are
            // refused.
            op.SetRejectMessage("\nOnly blocks accepted");
            op.AddAllowedClass(typeof(BlockReference), true);
            op.AllowObjectOnLockedLayer = true;

            PromptEntityResult res = ed.GetEntity(op);

            if (res.Status != PromptStatus.OK) return null;

            return tr.GetObject(res.ObjectId, OpenMode.ForRead) as BlockReference;
        }

        public static List<PendentSprinkler>? CreateList(PendentSprinkler sprinkler)
        {
            // Crossing-polygon selection only sees what is on screen, so the view is fitted to the
            // room before the search.
            Zoom.ZoomExtents(sprinkler.WallPolyline);
            //add all similar sprinkler in the room to the list as well

            ObjectIdCollection? sprinklersIds = GetSprinklersInPolyline(sprinkler.BlockRef, sprinkler.WallPolyline);
            // Null covers three cases: no match, a failed selection, or the user declining the Z
            // reset.
            if (sprinklersIds is null)
            {
                throw new Exception("No sprinkler found in room");
            }
            // The first id's database gives the caller's transaction, and the inserts are reopened
            // for read in it after the open-close transaction has committed.
            Transaction tr = sprinklersIds[0].Database.TransactionManager.TopTransaction;
            if (tr is null)
            {
                throw new Exception("opperation must be in transaction scope!");
            }

            List<PendentSprinkler>? sprinklers = new List<PendentSprinkler>();

            //turn it into a list of coverage sprinklers
            foreach (ObjectId sprinklerId in sprinklersIds)
            {
                BlockReference blkref = tr.GetObject(sprinklerId, OpenMode.ForRead) as BlockReference;
                 sprinklers.Add(new PendentSprinkler(sprinkler.WallPolyline, blkref));
            }


            return sprinklers;
        }

        private static ObjectIdCollection? GetSprinklersInPolyline(BlockReference sprinklerBlkref, ZalriRex.Polyline roomPolyline)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
           
            string? blockName = string.Empty;

            using (OpenCloseTransaction tr = ed.Document.Database.TransactionManager.StartOpenCloseTransaction())
            {

                //gets the block name
                if (!sprinklerBlkref.IsDynamicBlock) blockName = sprinklerBlkref.Name;
                else
                {
                    // Dynamic block references point to anonymous records, so the name comes from
                    // the dynamic definition, and anonymous inserts are selected too to match every
                    // variant.
                    ObjectId dynBlkTableRecId = sprinklerBlkref.DynamicBlockTableRecord;
                    blockName = ((BlockTableRecord)dynBlkTableRecId.GetObject(OpenMode.ForRead)).Name;
                }


                //select all the sprinklers like the selected ones
                var sf = new SelectionFilter
                (
                    new[]
                    {
                      new TypedValue((int)DxfCode.Start, "INSERT"),
                      new TypedValue((int)DxfCode.BlockName, sprinklerBlkref.IsDynamicBlock ? blockName + ",`*U*" : blockName)
                    });

                //convert the polyline points to a collection
                Point3dCollection polyPts = new Point3dCollection();
                // Only vertices are collected, so arc segments of the outline are treated as
                // straight chords.
                for (int i = 0; i < roomPolyline.NumberOfVertices; i++)
                    polyPts.Add(roomPolyline.GetPoint3dAt(i));


                //select all sprinklers with crossing polygon with the polypts
                PromptSelectionResult res =
                    ed.SelectCrossingPolygon(polyPts, sf);

                if (res.Status != PromptStatus.OK)
                {
                    return null;
                }

                //need to alert if z value is not 0
                bool isZvalueAlerted = false;
                ObjectIdCollection sprinklerIds = new ObjectIdCollection();
                foreach (ObjectId sprinklerId in res.Value.GetObjectIds())
                {
                    // For a non-dynamic block, DynamicBlockTableRecord is the block's own record,
                    // so this name test also holds for plain inserts.
                    BlockReference blkref = tr.GetObject(sprinklerId, OpenMode.ForRead) as BlockReference;
                    // Anonymous variants of other dynamic blocks are passed over.
                    if (((BlockTableRecord)tr.GetObject(blkref.DynamicBlockTableRecord, OpenMode.ForRead)).Name != blockName) continue;
                    sprinklerIds.Add(sprinklerId);

                    //check sprinkler z value
                    if (blkref.Position.Z != 0)
                    {
                        // The question is asked once, and after a Yes every further off-plane
                        // sprinkler is flattened without asking. A No returns before the commit,
                        // so the open-close transaction is disposed uncommitted and Z changes
                        // already made are dropped.
                        if (!isZvalueAlerted)
                        {
                            if (MessageBox.Show("one or more sprinklers have Z value. Set to 0?\nIf you chose No, program will close!", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                            {
                                return null;
                            }
                            else isZvalueAlerted = true;
                        }

                        //set z to 0
                        blkref.UpgradeOpen();
                        // Writing Position needs write access, which the upgrade above gives.
                        blkref.Position = new Point3d(blkref.Position.X, blkref.Position.Y, 0);
                    }

                }
                // Committing keeps the Z changes made to the inserts.
                tr.Commit();
                // An empty result is reported as null, the same signal as a failed selection.
                return sprinklerIds.Count > 0 ? sprinklerIds : null;


            }
        }
    }
}
