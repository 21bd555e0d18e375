/*
 * Runs the NSH command. The heads dialog supplies a block reference and a spec, and the user picks
 * where the reference goes. The reference is then drawn with attribute references built from its
 * block's definitions. Last, the spec is written into the block's references.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using NSVLibUtils;

namespace InsertBlocks
{
    public class Commands
    {
        /// <summary>
        /// Shows the sprinkler heads dialog; after Insert, places the chosen head at a picked point
        /// with the attributes its definition declares, and writes the spec into them.
        /// </summary>
        [CommandMethod("NSH")]
        public void InsertSprinklerHead()
        {
            var form = new SprinklerHeadsForm();
            Application.ShowModalDialog(form);
            // Closing the dialog without a head leaves BlockToJig null, so nothing is prompted or
            // drawn.
            if (form.BlockToJig == null) return;
            var doc = Application.DocumentManager.MdiActiveDocument;
            PromptPointResult point = doc.Editor.GetPoint("\nInsertion point: ");
            if (point.Status != PromptStatus.OK) return;
            BlockReference head = form.BlockToJig;
            head.Position = point.Value;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                ObjectsUtils.DrawObjects(doc.Database, head);
                var block = (BlockTableRecord)tr.GetObject(head.BlockTableRecord, OpenMode.ForRead);
                // Constant definitions are skipped, since their value stays in the block and needs
                // no reference.
                foreach (ObjectId id in block)
                    if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition definition && !definition.Constant)
                    {
                        var attribute = new AttributeReference();
                        attribute.SetAttributeFromBlock(definition, head.BlockTransform);
                        head.AttributeCollection.AppendAttribute(attribute);
                        tr.AddNewlyCreatedDBObject(attribute, true);
                    }
                tr.Commit();
            }
            // Runs after the commit in its own transaction and writes to every reference named
            // like the head, earlier ones included.
            AttributeUtils.UpdatePreviousAttributes(head.Name, form.Spec);
        }
    }
}
