using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Collections.Generic;

namespace GeneralEngineering
{
    /// <summary>
    /// Puts the list of materials into the drawing: asks for the text height and the table's
    /// upper left corner, then builds the table there. Cancelling either prompt exports nothing.
    /// </summary>
    public class ExportResult
    {
        public ExportResult(Document doc, Dictionary<string, string> blkNameWithCountStr)
        {
            Editor ed = doc.Editor;
            var heightOptions = new PromptDoubleOptions("\nText height of the table") { AllowNegative = false, AllowZero = false, DefaultValue = 2.5, UseDefaultValue = true };
            PromptDoubleResult height = ed.GetDouble(heightOptions);
            if (height.Status != PromptStatus.OK) return;
            PromptPointResult corner = ed.GetPoint("\nUpper left corner of the table");
            if (corner.Status != PromptStatus.OK) return;

            Table table = new CreateTable(doc, blkNameWithCountStr, height.Value).Table;
            if (table.ObjectId.IsNull) return;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                ((Table)tr.GetObject(table.ObjectId, OpenMode.ForWrite)).Position = corner.Value;
                tr.Commit();
            }
        }
    }
}
