/*
 * Defines three AutoCAD commands. Each one first calls NSVLIBInitialize and ends silently if that
 * throws. NTSC shows or hides the coverage hatches on NSVLayout. NAC reads settings from a form,
 * has each selected sprinkler draw its result, and switches display groups through Toggler;
 * afterwards it always restores lineweight display, layers and zoom. ToggleACA asks for one
 * display group and passes it to Toggler.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using NSVLibUtils;
using Autodesk.AutoCAD.Runtime;
using NSVLIBConstants.Enums;

namespace SprinklerCoverage
{
    public class CommandClass
    {
        [CommandMethod("NTSC")]
        public void ToggleCoverageMain()
        {
            // Any failure to initialize ends the command with no message.
            try { NSVLIBInitialize.Initialize.INITIALIZE(AppsNames.NSVBAM); }
            catch { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            bool hasVisible = false;
            SelectionFilter filter = new SelectionFilter(new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start,"HATCH"),
                new TypedValue((int)DxfCode.LayerName, NSVLayers.NSVLayout.ToString())
            });
            var res = ed.SelectAll(filter);
            if (res.Status != PromptStatus.OK) return;

            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId id in res.Value.GetObjectIds())
                {
                    var dbObj = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                    // The first loop hides every visible hatch and records whether it found any.
                    // If some are shown and some hidden, all end up hidden. If none were visible,
                    // the second loop shows all of them.
                    if (dbObj.Visible) { hasVisible = true; dbObj.Visible = false; }
                }
                if (!hasVisible)
                    foreach (ObjectId id in res.Value.GetObjectIds())
                    {
                        var dbObj = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                        dbObj.Visible = true;
                    }
                tr.Commit();
            }
        }


        [CommandMethod("NAC")]
        public void FindActualCoverage()
        {
            try { NSVLIBInitialize.Initialize.INITIALIZE(AppsNames.NSVBAM); }
            catch { return; }

            NSVLibUtils.LayerUtils layer = new();


            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            //intial Zoom zoom value, to be able to back the zoom after executing
            var screenCoordinate = Zoom.GetScreenCoordinate(doc);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // LWDISPLAY is saved before any change, so the finally block can put it back even
                // after a cancel or an error.
                var lw =Application.GetSystemVariable("LWDISPLAY");
                try
                {
                    //show the input form
                    InputForm input = new InputForm();
                    input.ShowDialog();
                    // Returning here still runs the finally block, which restores the settings and
                    // commits the transaction.
                    if (!input.Ok) return;


                    // The view is read again after the dialog closes, so the zoom restored at the
                    // end is the one in place when the work begins.
                    screenCoordinate = Zoom.GetScreenCoordinate(doc);

                    if (InputData.UseLineWeight)
                    {
                        Application.SetSystemVariable("LWDISPLAY", 1);
                        LayerUtils.ChangeLineWeight(NSVLIBConstants.Enums.NSVLayers.NSVWall.ToString(), InputData.LineWeight);
                    }

                    //Detect sprinklers
                    var SprinklerList = SprinklerFactory.SelectOnScreen();
                    // With no sprinklers selected, nothing is drawn and the finally block still
                    // resets the view.
                    if (SprinklerList == null || SprinklerList.Count == 0) return;

                    //show only coloring layer with other layers
                    //except Wall layer
                    layer.OffAllLayersExceptWall();

                    SprinklerList.ForEach(s => s.ShowResultOnScreen());

                    // The Covered group is always switched. The other groups are switched only
                    // when the input form asked for them.
                    Toggler.Toggle("Covered");

                    if (InputData.ShowActualSprinklerShare)
                        Toggler.Toggle("Sprinkler");

                    if (InputData.ShowBoundingBox)
                            Toggler.Toggle("Bounding");
                    
                    if (InputData.ShowSxL)
                    {
                        Toggler.Toggle("Info");
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors are only written to the command line and not rethrown, so the restore
                    // steps below still run.
                    ed.WriteMessage("Error occured: " + ex.Message);
                }
                finally
                {
                    Application.SetSystemVariable("LWDISPLAY", lw);

                    layer.ResetToDefault();

                    //Back the previous zoom value
                    Zoom.ZoomWin(screenCoordinate[0], screenCoordinate[1]);
                    ed.Regen();
                    ed.UpdateScreen();

                    // The commit sits in the finally block, so whatever was drawn inside this
                    // transaction is kept even after an error.
                    tr.Commit();
                }
            }
        }


        [CommandMethod("ToggleACA")]
        public void ChangeSetting()
        {
            try { NSVLIBInitialize.Initialize.INITIALIZE(AppsNames.NSVBAM); }
            catch { return; }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            //for getting input
            PromptKeywordOptions pko = new PromptKeywordOptions("\nToggle what?");
            // Each global keyword name is also the key that Toggler uses for that group.
            pko.Keywords.Add("Bounding", "Bounding", "Bounding box");
            pko.Keywords.Add("Sprinkler", "Sprinkler", "Sprinkler share");
            pko.Keywords.Add("Covered", "Covered", "Covered area");
            pko.Keywords.Add("Info");
            PromptResult pr = ed.GetKeywords(pko);
            // A cancelled or empty prompt ends the command without switching anything.
            if (pr.Status != PromptStatus.OK) return;


            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Toggler knows each group by the first word of its keyword.
                Toggler.Toggle(pr.StringResult.Split(' ')[0]);
                tr.Commit();
            }
        }
    }
}
