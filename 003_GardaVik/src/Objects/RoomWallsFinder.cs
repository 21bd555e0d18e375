/*
 * Finds the room around a picked point and the soffit structures inside it, and stores both in
 * Structures for later zone building. Find scans every lightweight polyline in the drawing and
 * keeps the first closed one that contains the point. GetSoffitsWithinWallPolyline then selects
 * soffit-layer polylines that cross that outline. Each selected polyline goes through
 * WallSoffit.BuildSingleSoffitStructure, which turns it into a complete soffit polyline.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using ZalriRex;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Polyline = ZalriRex.Polyline;

namespace GardaVik.Objects
{
    class RoomWallsFinder
    {
        public static Polyline Find(Point3d pickedPoint)
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            try
            {
                // The wall starts as an empty polyline, so a zero area after the scan means no
                // closed polyline containing the point was found.
                Polyline wall = new();

                using Transaction tr = document.Database.TransactionManager.StartTransaction();

                PromptSelectionResult ss = document.Editor.SelectAll(new SelectionFilter(
                    new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE")
                    }
                ));
                if (ss.Status != PromptStatus.OK)
                {
                    tr.Abort();
                    throw new Exception("could not detect nsv walls");
                }

                foreach (ObjectId objectId in ss.Value.GetObjectIds())
                {
                    // Only closed polylines count, and the loop stops at the first match. With
                    // nested outlines, the outline chosen therefore depends on selection order.
                    if (tr.GetObject(objectId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.Polyline pl)
                    {
                        if (pl.Closed)
                        {
                            if (pl.IsPointInside(pickedPoint))
                            {
                                wall = new Polyline(pl);
                                break;
                            }
                        }
                    }
                }
                tr.Commit();
                if (wall.Area == 0)
                {
                    throw new Exception("Selected point was not inside a defined wall!");
                }

                Structures.Wall = wall;
                Structures.SoffitStructures = GetSoffitsWithinWallPolyline(wall);
                return wall;
            }
            catch (Exception ex)
            {
                // Both errors thrown above, and any other failure, are rethrown with this prefix.
                // For example, the message becomes "Error while attempting to find walls and
                // soffit: Selected point was not inside a defined wall!".
                throw new Exception("Error while attempting to find walls and soffit: " + ex.Message);
            }
        }
        public static List<Polyline> GetSoffitsWithinWallPolyline(Polyline wall)
        {
            // The wall's vertices form the selection polygon. A crossing selection takes soffit
            // polylines that lie inside the outline or cut through it.
            Point3dCollection point3Ds = new();
            for (int i = 0; i < wall.NumberOfVertices; i++)
            {
                point3Ds.Add(wall.GetPoint3dAt(i));
            }
            SelectionFilter selectionFilter = new(
                new TypedValue[]
                {
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.LayerName, NSVLayers.Defuser_Soffit.ToString())
                }
            );
            Document document = Application.DocumentManager.MdiActiveDocument;
            PromptSelectionResult promptSelectionResult = document.Editor.SelectCrossingPolygon(point3Ds, selectionFilter);
            if (promptSelectionResult.Status != PromptStatus.OK)
            {
                // When nothing matches, the result is null rather than an empty list, so
                // Structures.SoffitStructures can end up null after Find.
                return null;
            }

            ObjectIdCollection deviceObjectIds = new(promptSelectionResult.Value.GetObjectIds());
            List<Polyline> soffitRestrictionZonePl = new();
            using OpenCloseTransaction transaction = document.Database.TransactionManager.StartOpenCloseTransaction();
            foreach (ObjectId objectId in deviceObjectIds)
            {
                if (transaction.GetObject(objectId, OpenMode.ForWrite) is Autodesk.AutoCAD.DatabaseServices.Polyline diffuserPl)
                {
                    // ChooseStructure leaves its result in the static _completePolyline, which is
                    // read immediately after each call. The call and the read must stay paired in
                    // this order.
                    WallSoffit.BuildSingleSoffitStructure.ChooseStructure(document, new ZalriRex.Polyline(diffuserPl), wall);
                    ZalriRex.Polyline completePolyline = WallSoffit.BuildSingleSoffitStructure._completePolyline;
                    soffitRestrictionZonePl.Add(completePolyline);
                }
            }

            transaction.Commit();
            return soffitRestrictionZonePl;
        }
    }
}
