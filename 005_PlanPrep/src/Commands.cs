/*
 * FLATTEN opens each selected entity for write in one transaction and passes it, with the
 * document, to Flattener.TryFlatten. All entities are committed together once the loop ends.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace PlanPrep;

/// <summary>Starts the flattener on the entities the user selects.</summary>
public class Commands
{
    [CommandMethod("FLATTEN")]
    public void Flatten()
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        PromptSelectionResult res = doc.Editor.GetSelection();
        // A cancelled selection ends the command before a transaction starts.
        if (res.Status != PromptStatus.OK) return;
        using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
        {
            foreach (ObjectId id in res.Value.GetObjectIds())
            {
                Flattener.TryFlatten((Entity)tr.GetObject(id, OpenMode.ForWrite), doc);
            }

            tr.Commit();
        }
    }
}
