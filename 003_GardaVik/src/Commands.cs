/*
 * Registers five drawing commands. Each first asks for the unit through AskUnit, then may ask for
 * a keyword or a pick, and hands the answer to the matching definer or factory. Every keyword
 * prompt allows Enter and names a default.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using GardaVik.Column;
using GardaVik.Objects;
using GardaVik.WallSoffit;
using NSVLIBConstants.Enums;
using System.Collections.Generic;

namespace GardaVik
{
    /// <summary>Starts the wall, soffit, column and object definers on the active drawing; each first asks for the unit.</summary>
    public class Commands
    {
        /// <summary>
        /// Read on each use, so the commands act on whichever drawing is active at that moment.
        /// </summary>
        static Editor Ed => Application.DocumentManager.MdiActiveDocument.Editor;

        static Unit AskUnit()
        {
            var options = new PromptKeywordOptions("\nUnit [Imperial/Metric]", "Imperial Metric") { AllowNone = true };
            options.Keywords.Default = "Metric";
            // Any answer but Imperial, a cancelled prompt included, gives Metric.
            return Ed.GetKeywords(options).StringResult == "Imperial" ? Unit.Imperial : Unit.Metric;
        }

        [CommandMethod("NWALL")]
        public void AlignedWall() => new WallDefiner(AskUnit()).DefineAlignedWall();

        [CommandMethod("NUWALL")]
        public void UnAlignedWall() => new WallDefiner(AskUnit()).DefineUnAlignedWall();

        [CommandMethod("NSOFFIT")]
        public void AlignedSoffit()
        {
            Unit unit = AskUnit();
            var options = new PromptEntityOptions("\nSelect the wall: ");
            options.SetRejectMessage("\nNot a polyline.");
            // With exactMatch true only Polyline itself is admitted, not classes derived from it.
            options.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult wall = Ed.GetEntity(options);
            // A cancelled pick ends the command before any definer is made.
            if (wall.Status != PromptStatus.OK) return;
            Polyline wallPl;
            using (Transaction tr = wall.ObjectId.Database.TransactionManager.StartTransaction())
            {
                // The wall is cloned so the definer works on a copy that outlives the transaction,
                // and the drawing's polyline is not changed.
                wallPl = (Polyline)tr.GetObject(wall.ObjectId, OpenMode.ForRead).Clone();
                tr.Commit();
            }
            new SoffitDefiner(unit, wallPl).DefineAlignedSoffit();
        }

        /// <summary>Columns drawn by two corners, or made from picked outlines or blocks, added on the column layer.</summary>
        [CommandMethod("NCOLUMN")]
        public void Columns()
        {
            Unit unit = AskUnit();
            var definer = new ColumnDefiner(unit);
            var options = new PromptKeywordOptions("\nColumns [Draw/Select]", "Draw Select") { AllowNone = true };
            options.Keywords.Default = "Draw";
            // Select picks existing outlines and any other answer draws one. Either list may come
            // back null or empty, which the next line skips.
            List<Polyline> columns = Ed.GetKeywords(options).StringResult == "Select" ? definer.SelectColumns() : definer.CreateColumn();
            if (columns != null && columns.Count > 0) ColumnFactory.CreateColumns(unit, columns.ToArray());
        }

        /// <summary>Clearance objects marked in the room around a picked point, or with no wall.</summary>
        [CommandMethod("NOBJECT")]
        public void Objects()
        {
            var definer = new ObjectsDefiner(AskUnit());
            var options = new PromptKeywordOptions("\nObjects [Room/NoWall]", "Room NoWall") { AllowNone = true };
            options.Keywords.Default = "Room";
            // Only NoWall takes the wall-less path; Enter, Room or a cancelled prompt all run
            // CreateObjects.
            if (Ed.GetKeywords(options).StringResult == "NoWall") definer.CreateObjectsWithoutWall();
            else definer.CreateObjects();
        }
    }
}
