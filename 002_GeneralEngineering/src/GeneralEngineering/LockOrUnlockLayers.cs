/*
 * Opens every layer table record for write in one transaction and sets its lock flag to the given
 * value. The single commit means all layers change together, and an exception before it leaves
 * every layer as it was.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace GeneralEngineering
{
    /// <summary>Locks (true) or unlocks (false) every layer of the document when constructed.</summary>
    public class LockOrUnlockLayers
    {
        public LockOrUnlockLayers(Document doc, bool lockStatus)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead))
                    ((LayerTableRecord)tr.GetObject(id, OpenMode.ForWrite)).IsLocked = lockStatus;
                tr.Commit();
            }
        }
    }
}
