/*
 * Finds every hatch on the NSVLayout layer that carries FindACA extended data reading
 * type:CoveredHatch. ToggleOnScreen then inverts the visibility of each one. The selection and the
 * top transaction are fixed when the object is built, so it has to be used within that same
 * transaction.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using NSVLibUtils;


namespace SprinklerCoverage
{
    internal class ToggleCoveredHatch : IToggle
    {

        ObjectIdCollection _toggleObjects;

        Autodesk.AutoCAD.EditorInput.Editor _ed;
        Transaction _tr;
        

            
        public ToggleCoveredHatch()
        {
            _toggleObjects = new ObjectIdCollection();
            _ed = Application.DocumentManager.MdiActiveDocument.Editor;
            _tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction;

            //get all covered hatches (All in NSVLayout layer with XDATA "FindACA")
            var sf = new SelectionFilter
                (
                    new[]
                    {
                      new TypedValue((int)DxfCode.Start, "HATCH"),
                      new TypedValue((int)DxfCode.ExtendedData, "type:CoveredHatch"),
                      new TypedValue((int)DxfCode.ExtendedDataRegAppName, "FindACA"),
                      new TypedValue((int)DxfCode.LayerName, NSVLIBConstants.Enums.NSVLayers.NSVLayout)
                });

            // SelectAll ignores the current view and searches the whole drawing.
            PromptSelectionResult selectionResult = _ed.SelectAll(sf);
            if (selectionResult.Status == PromptStatus.OK)
            {
                // If the selection fails, the empty collection made earlier is kept, so the toggle
                // becomes a no-op.
                _toggleObjects = new ObjectIdCollection(selectionResult.Value.GetObjectIds());
            }
        }

        public void ToggleOnScreen()
        {
            foreach (ObjectId oid in _toggleObjects)
            {
                var ent = _tr.GetObject(oid, OpenMode.ForWrite) as Entity;
                // Every hatch flips independently of the others, so calling this twice brings back
                // the original visibility.
                ent.Visible = !ent.Visible;
            }
        }

    }
}
