/*
 * Keeps one shared list of detected objects, rebuilt from the hidden marks on the covered-area
 * layer. Populate reads each mark's type XData and keeps only marks centred inside the wall. It
 * builds a zone and an NSVObject for each, skipping any whose restricted region matches one
 * already listed. GetInstance creates the collection lazily and fills it on creation; KillInstance
 * drops it so the next call rebuilds from the drawing.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using Gile.AutoCAD.R20.Geometry;

using NSVLIBConstants.Enums;

using NSVLibUtils;

using ZalriRex;
namespace GardaVik.Objects
{
    internal class NSVObjectCollection
    {
        protected static NSVObjectCollection _instance;
        /// <summary>
        /// Returns an array copy, so callers can enumerate it while Populate replaces the list.
        /// </summary>
        public IEnumerable<INSVObject> TotalNSVObjects => NSVObjectsInternal.ToArray();
        protected List<INSVObject> NSVObjectsInternal { get; set; }

        private NSVObjectCollection()
        {
            NSVObjectsInternal = [];
            // The list is filled from the drawing as soon as the single instance is built.
            Populate();
        }

        public void Populate()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            // Cleared first, so the collection ends up empty when no wall is defined.
            NSVObjectsInternal = [];

            if (Structures.Wall == null) return;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The marks are opened in this transaction, so they stay open while they are read.
                var allEnts = GetAllEntities();
                foreach (var ent in allEnts)
                {

                    // A mark whose type cannot be read ends the whole pass with an exception after
                    // committing; objects added before it stay in the list.
                    if (!Enum.TryParse(XDataUtil.ReadXData(tr, ent.ObjectId, NSVLIBConstants.Enums.NSVRegAppNames.NSVXdata.ToString(), "type"), out NSVObjects.ObjectType objtype))
                    {
                        tr.Commit();
                        throw new Exception("Object Type not set right!");
                    }

                    Zone zone;
                    Autodesk.AutoCAD.Geometry.Point3d centerPoint;
                    if (ent is Autodesk.AutoCAD.DatabaseServices.Polyline pl)
                    {
                        centerPoint = pl.Centroid();
                        // Marks centred outside the wall are skipped, here and in the circle
                        // branch.
                        if (!Check.IsPointInside(Structures.Wall, centerPoint)) continue;

                        zone = new Zone(InputData.Unit, objtype, pl, StandardEdition.MEP2023_R1, StandardName.NSV);
                    }
                    else
                    {
                        // Any mark that is not a polyline is treated as a circle, which matches
                        // the selection filter.
                        centerPoint = (ent as Circle)!.Center;
                        if (!Check.IsPointInside(Structures.Wall, centerPoint)) continue;


                        zone = new Zone(InputData.Unit, objtype, (ent as Circle)!, StandardEdition.MEP2023_R1, StandardName.NSV);
                    }

                    NSVObject nsvObject = new(centerPoint, zone, objtype, StandardEdition.MEP2023_R1, StandardName.NSV);

                    // Duplicates are judged by restricted region only, not by position or type.
                    if (!Contains(nsvObject))
                    {
                        NSVObjectsInternal.Add(nsvObject);
                    }

                }
                tr.Commit();
            }
        }
        private static IEnumerable<Entity> GetAllEntities()
        {
            List<Entity> allEntity = [];

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            var db = Application.DocumentManager.MdiActiveDocument.Database;




            SelectionFilter filter = new(
            [
                new TypedValue((int)DxfCode.Start, "CIRCLE,LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, NSVLIBConstants.Enums.NSVLayers.NSVConstCoveredArea.ToString())
            ]);
            var res = ed.SelectAll(filter);
            if (res.Status != PromptStatus.OK) return allEntity;



            // Works only when a transaction is already open, as Populate provides; the entities
            // are opened for write and stay tied to that transaction.
            Transaction tr = db.TransactionManager.TopTransaction;
            foreach (ObjectId item in res.Value.GetObjectIds())
            {
                if (tr.GetObject(item, OpenMode.ForWrite) is not Entity entity)
                    continue;
                // Only hidden marks are returned; visible entities on the layer are ignored.
                if (entity.Visible) continue;

                allEntity.Add(entity);
            }
            return allEntity;
        }
        public static NSVObjectCollection GetInstance()
        {
            // _instance is static, so every caller shares one collection until KillInstance runs.
            _instance ??= new NSVObjectCollection();

            return _instance;
        }

        public bool Contains(INSVObject nsvObject)
        {
            foreach (var item in NSVObjectsInternal)
            {
                if (item.Zone.RestrictedRegion.AreTheSame(nsvObject.Zone.RestrictedRegion))
                    return true;
            }
            return false;
        }



        public void KillInstance()
        {
            // The next GetInstance builds a new collection and rescans the drawing.
            _instance = null;
        }
    }
}
