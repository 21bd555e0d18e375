using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using GardaVik.Column;
using NSVLIBConstants.Enums;
using static NSVLIBConstants.Enums.NSVObjects;

namespace GardaVik.Objects
{
    /// <summary>
    /// Asks for the object type, its thickness and its distance to the ceiling, then turns the
    /// outlines drawn or picked in the drawing into clearance marks until the user asks for the
    /// form again. The room's wall and soffits are the ones Structures holds.
    /// </summary>
    public class ObjectCreatorForm : Form
    {
        private readonly Unit _unit;
        private readonly ComboBox typeComboBox = new() { Name = "typeComboBox", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CustomBorderTextBox thicknessTextBox = new() { Name = "thicknessTextBox", Text = "0" };
        private readonly CustomBorderTextBox toCeilingTextBox = new() { Name = "toCeilingTextBox", Text = "0" };

        public ObjectCreatorForm(Unit unit, bool withWall)
        {
            _unit = unit;
            Text = "Object Creator";
            // Boxes and diffusers are snapped to the room's wall, so without one only circular
            // objects are offered.
            typeComboBox.Items.AddRange(withWall ? Enum.GetNames(typeof(ObjectType)) : [ObjectType.Circular.ToString()]);
            typeComboBox.SelectedIndex = 0;
            Button drawButton = new() { Name = "drawButton", Text = "Draw" };
            Button selectButton = new() { Name = "selectButton", Text = "Select" };
            drawButton.Click += (s, e) => CreateObjects(true);
            selectButton.Click += (s, e) => CreateObjects(false);
            typeComboBox.SelectedIndexChanged += (s, e) => drawButton.Enabled = typeComboBox.Text != ObjectType.Circular.ToString();
            drawButton.Enabled = typeComboBox.Text != ObjectType.Circular.ToString();
            FlowLayoutPanel panel = new() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.AddRange([new Label { Text = "Type" }, typeComboBox, new Label { Text = "Thickness" }, thicknessTextBox,
                new Label { Text = "To ceiling" }, toCeilingTextBox, drawButton, selectButton]);
            Controls.Add(panel);
        }

        /// <summary>
        /// Circles are picked; boxes and diffusers are drawn by two corners or taken from picked
        /// outlines and blocks. Each one becomes a mark; cancel or the form keyword ends the loop.
        /// </summary>
        private void CreateObjects(bool draw)
        {
            if (!double.TryParse(thicknessTextBox.Text, out double thickness) || !double.TryParse(toCeilingTextBox.Text, out double toCeiling))
            {
                _ = MessageBox.Show("Thickness and distance to ceiling must be numbers");
                return;
            }
            ObjectType type = (ObjectType)Enum.Parse(typeof(ObjectType), typeComboBox.Text);
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using EditorUserInteraction interaction = document.Editor.StartUserInteraction(Handle);
            if (type == ObjectType.Circular)
            {
                PromptEntityOptions options = new("\nSelect a circular object or:");
                options.Keywords.Add("Show", "Show", "Show form");
                options.AppendKeywordsToMessage = true;
                options.SetRejectMessage("\nOnly circles accepted!");
                options.AddAllowedClass(typeof(Circle), true);
                for (PromptEntityResult result = document.Editor.GetEntity(options); result.Status == PromptStatus.OK; result = document.Editor.GetEntity(options))
                {
                    Circle circle;
                    using (OpenCloseTransaction tr = document.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        circle = (Circle)tr.GetObject(result.ObjectId, OpenMode.ForRead).Clone();
                    }
                    NSVDBResidentObjCreator.CreateCircle(circle, type, thickness, toCeiling, _unit);
                }
                return;
            }
            ColumnDefiner definer = new(_unit, true);
            while (true)
            {
                var outlines = draw ? definer.CreateColumn() : definer.SelectColumns();
                if (outlines == null || outlines.Count == 0)
                {
                    return;
                }
                foreach (Polyline outline in outlines)
                {
                    NSVDBResidentObjCreator.CreatePolyline(new ZalriRex.Polyline(outline), type, thickness, toCeiling, _unit);
                }
            }
        }
    }
}
