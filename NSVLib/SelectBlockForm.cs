using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NSVLibUtils.Forms
{
    /// <summary>
    /// Lets the user choose, among the block references holding a nested pick (innermost first),
    /// the block meant. OK is set by the confirm button; ObjectIds are the holding references,
    /// Transform is that of the blocks around the chosen one.
    /// </summary>
    public class SelectBlockForm : Form
    {
        public bool OK { get; private set; }
        public ObjectIdCollection ObjectIds { get; }
        public string SelectedBlockName { get; private set; }
        public Matrix3d Transform { get; private set; } = Matrix3d.Identity;

        public SelectBlockForm(PromptNestedEntityResult nested, string listTitle, string confirmText, string title)
        {
            Text = title;
            ObjectIds = new ObjectIdCollection(nested.GetContainers());
            var references = new List<BlockReference>();
            using (Transaction tr = nested.ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
                foreach (ObjectId id in ObjectIds)
                    references.Add((BlockReference)tr.GetObject(id, OpenMode.ForRead));
            var blockList = new ListBox { Name = "blockList", Dock = DockStyle.Fill };
            blockList.Items.AddRange(references.Select(r => (object)r.Name).ToArray());
            if (blockList.Items.Count > 0) blockList.SelectedIndex = 0;
            var confirm = new Button { Name = "confirmButton", Text = confirmText, Dock = DockStyle.Bottom };
            confirm.Click += (s, e) =>
            {
                int i = blockList.SelectedIndex;
                OK = i >= 0;
                if (OK)
                {
                    SelectedBlockName = references[i].Name;
                    // The references outside the chosen one place it in the drawing.
                    foreach (BlockReference outer in references.Skip(i + 1)) Transform = outer.BlockTransform * Transform;
                }
                Close();
            };
            Controls.Add(blockList);
            Controls.Add(new Label { Text = listTitle, Dock = DockStyle.Top });
            Controls.Add(confirm);
        }
    }
}
