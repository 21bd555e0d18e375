/*
 * Prepares the shared room geometry in Structures and then opens ObjectCreatorForm as a modal
 * dialog for the chosen unit. The overloads differ in where the wall and soffits come from:
 * polylines given to the constructor, a point picked in the active drawing and passed to
 * RoomWallsFinder.Find, a given wall outline with soffits looked up inside it, or no geometry at
 * all. In the last case both structures are cleared and the form gets false instead of true. The
 * constructors also write the unit to InputData as well as keeping it in _unit.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;
using static NSVLIBConstants.Enums.NSVObjects;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace GardaVik.Objects
{
    public class ObjectsDefiner
    {
        /// <summary>
        /// This is true only after the constructor that receives a wall and soffits. In that case
        /// CreateObjects() skips the point prompt and uses what that constructor stored.
        /// </summary>
        private bool _wallSet;
        private readonly Unit _unit;
        public ObjectsDefiner(Unit unit)
        {
            InputData.Unit = unit;
            _unit = unit;
            _wallSet = false;
        }
        public ObjectsDefiner(Unit unit, Polyline wall, List<Polyline> soffitStructures)
        {
            InputData.Unit = unit;
            _unit = unit;
            Structures.Wall = new ZalriRex.Polyline(wall);
            // Each soffit is wrapped in a ZalriRex.Polyline. A null list throws here, because
            // ConvertAll is called on it.
            Structures.SoffitStructures = soffitStructures.ConvertAll(static item => new ZalriRex.Polyline(item));
            _wallSet = true;
        }

        public void CreateObjects(Polyline wall, List<Polyline> soffitStructures)
        {
            ObjectCreatorForm objectCreatorForm = new(_unit, true);
            objectCreatorForm.ShowDialog();
        }

        /// <summary>
        /// With no point given, the user is asked to pick one inside a room. A cancelled prompt, or
        /// any status other than OK, ends the call without opening the form.
        /// </summary>
        public void CreateObjects(Point3d? point)
        {
            if (!point.HasValue)
            {
                Document document = Application.DocumentManager.MdiActiveDocument;
                PromptPointResult promptPointResult = document.Editor.GetPoint("select a point inside a room");
                if (promptPointResult.Status != PromptStatus.OK)
                {
                    return;
                }
                point = promptPointResult.Value;
            }
            // Fills Structures.Wall and Structures.SoffitStructures as a side effect before the
            // dialog reads them.
            RoomWallsFinder.Find(point.Value);
            ObjectCreatorForm objectCreatorForm = new(_unit, true);
            objectCreatorForm.ShowDialog();
        }

        public void CreateObjects(Polyline wallPl)
        {
            Structures.Wall = new ZalriRex.Polyline(wallPl);
            // The soffits come from the same crossing-polygon lookup that Find runs after it has
            // located a wall.
            Structures.SoffitStructures = RoomWallsFinder.GetSoffitsWithinWallPolyline(Structures.Wall);
            ObjectCreatorForm objectCreatorForm = new(_unit, true);
            objectCreatorForm.ShowDialog();
        }

        /// <summary>
        /// Without a wall from the constructor, the room is found from a picked point. Otherwise
        /// the wall and soffits already held in Structures are used as they stand.
        /// </summary>
        public void CreateObjects()
        {
            if (!_wallSet)
            {
                Document document = Application.DocumentManager.MdiActiveDocument;
                PromptPointResult promptPointResult = document.Editor.GetPoint("select a point inside a room");
                if (promptPointResult.Status != PromptStatus.OK)
                {
                    return;
                }
                RoomWallsFinder.Find(promptPointResult.Value);
            }
            ObjectCreatorForm objectCreatorForm = new(_unit, true);
            objectCreatorForm.ShowDialog();
        }
        /// <summary>
        /// Both shared structures are nulled so the form opens without room geometry. The false
        /// argument is the only other difference from the other overloads.
        /// </summary>
        public void CreateObjectsWithoutWall()
        {
            Structures.Wall = null;
            Structures.SoffitStructures = null;
            ObjectCreatorForm objectCreatorForm = new(_unit, false);
            objectCreatorForm.ShowDialog();
        }
    }
}
