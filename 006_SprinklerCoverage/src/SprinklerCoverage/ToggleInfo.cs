/*
 * Finds all MText on the Center layer that carries FindACA extended data, and ToggleOnScreen
 * inverts each one's visibility. Unlike the other toggles, this filter has no type value, so any
 * tagged MText on that layer is included. The ids and the top transaction are fixed at
 * construction.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using NSVLibUtils;


namespace SprinklerCoverage
{
    internal class ToggleInfo : IToggle
    {
        ObjectIdCollection _toggleObjects;
        Autodesk.AutoCAD.EditorInput.Editor _ed;
        Transaction _tr;

        public ToggleInfo()
        {
            _toggleObjects = new ObjectIdCollection();
            _ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The transaction must still be open when ToggleOnScreen runs, because entities are
            // opened for write through it.
            _tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction;

            //get all info texts (All in Center layer with XDATA "FindACA")
            var sf = new SelectionFilter
                (
                    new[]
                    {
                      new TypedValue((int)DxfCode.Start, "MTEXT"),
                      new TypedValue((int)DxfCode.ExtendedDataRegAppName, "FindACA"),
                      new TypedValue((int)DxfCode.LayerName, NSVLIBConstants.Enums.NSVLayers.Center)
                });

            PromptSelectionResult selectionResult = _ed.SelectAll(sf);
            if (selectionResult.Status == PromptStatus.OK)
            {
                // With no match, the empty collection remains and nothing is toggled.
                _toggleObjects = new ObjectIdCollection(selectionResult.Value.GetObjectIds());
            }
        }

        public void ToggleOnScreen()
        {
            foreach (ObjectId oid in _toggleObjects)
            {
                var ent = _tr.GetObject(oid, OpenMode.ForWrite) as Entity;
                // Each text flips on its own, so mixed visibility stays mixed.
                ent.Visible = !ent.Visible;
            }
        }
    }
}
