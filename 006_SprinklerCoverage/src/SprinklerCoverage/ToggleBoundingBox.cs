/*
 * Finds every lightweight polyline on the Center layer that carries FindACA extended data reading
 * type:BBox. ToggleOnScreen then flips each one's visibility. The ids and the top transaction are
 * captured once in the constructor, so creation and toggling have to happen inside the same open
 * transaction. A second toggle restores the first state.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using NSVLibUtils;



namespace SprinklerCoverage
{
    internal class ToggleBoundingBox : IToggle
    {
        ObjectIdCollection _toggleObjects;
        Autodesk.AutoCAD.EditorInput.Editor _ed;
        Transaction _tr;

        public ToggleBoundingBox()
        {
            _toggleObjects = new ObjectIdCollection();
            _ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // This is whatever transaction is open at construction time, and ToggleOnScreen opens
            // entities for write through it.
            _tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.TopTransaction;

            //get all bounding box polylines (All in Center layer with XDATA "FindACA")
            var sf = new SelectionFilter
                (
                    new[]
                    {
                      new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                      new TypedValue((int)DxfCode.ExtendedData, "type:BBox"),
                      new TypedValue((int)DxfCode.ExtendedDataRegAppName, "FindACA"),
                      new TypedValue((int)DxfCode.LayerName, NSVLIBConstants.Enums.NSVLayers.Center)
                });

            PromptSelectionResult selectionResult = _ed.SelectAll(sf);
            // When nothing matches, the collection stays empty and toggling does nothing.
            if (selectionResult.Status == PromptStatus.OK)
            {
                _toggleObjects = new ObjectIdCollection(selectionResult.Value.GetObjectIds());
            }
        }

        public void ToggleOnScreen()
        {
            foreach (ObjectId oid in _toggleObjects)
            {
                var ent = _tr.GetObject(oid, OpenMode.ForWrite) as Entity;
                // Each entity is flipped on its own, so a group with mixed visibility stays mixed.
                ent.Visible = !ent.Visible;
            }
        }
    }
}
