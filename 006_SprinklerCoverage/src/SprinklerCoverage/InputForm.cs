/*
 * Builds a two-column dialog of labelled combo boxes and check boxes and fills it from the static
 * InputData when constructed. Its values are copied back into InputData only when OK is clicked.
 * Enum lists come from List and free-text value lists from Values, and Row places each label
 * beside its control.
 */
using Autodesk.AutoCAD.DatabaseServices;
using NSVLIBConstants.Enums;
using System;
using System.Windows.Forms;

namespace SprinklerCoverage
{
    /// <summary>
    /// Asks for the sprinkler data and display choices of the coverage check; OK fills InputData
    /// and sets Ok, closing the dialog any other way leaves both as they were.
    /// </summary>
    public class InputForm : Form
    {
        /// <summary>
        /// Starts false for each new form and nothing sets it back.
        /// </summary>
        public bool Ok { get; private set; }

        readonly ComboBox unit = List(typeof(Unit)), type = List(typeof(SprinklerType));
        /// <summary>
        /// Editable lists whose entries are only suggestions: coverage.Text and spacing.Text keep
        /// whatever the user types, so values outside the lists reach InputData as typed.
        /// </summary>
        readonly ComboBox coverage = Values("225", "200", "168", "130", "100", "90", "20.9", "18.6", "15.6", "12.1", "9.3", "8.4");
        readonly ComboBox spacing = Values("20 x 20", "18 x 18", "16 x 16", "14 x 14", "12 x 12", "6.1 x 6.1", "5.5 x 5.5", "4.9 x 4.9", "4.3 x 4.3", "3.6 x 3.6", "12", "10", "3.7", "3");
        readonly ComboBox lineWeight = List(typeof(LineWeight));
        readonly CheckBox useLineWeight = Check("Use lineweight"), share = Check("Show sprinkler share"), box = Check("Show bounding box"), sxl = Check("Show S x L"), merge = Check("Merge hatches");

        public InputForm()
        {
            Text = "Actual coverage";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AutoSize = true;
            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            Row(layout, "Unit", unit);
            Row(layout, "Sprinkler type", type);
            Row(layout, "Coverage", coverage);
            Row(layout, "Spacing", spacing);
            Row(layout, "Lineweight", lineWeight);
            // Check boxes get an empty label so they sit in the second column of their row.
            foreach (var check in new[] { useLineWeight, share, box, sxl, merge }) Row(layout, "", check);
            // With DialogResult OK the click closes the dialog after the Click handler has run, so
            // Accept has stored the values before ShowDialog returns.
            var ok = new Button { Text = "OK", Name = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Name = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => Accept();
            Row(layout, "", ok);
            Row(layout, "", cancel);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;

            unit.SelectedItem = InputData.Unit;
            type.SelectedItem = InputData.SprinklerType;
            // Text rather than a selection, so a stored value missing from the list still shows.
            coverage.Text = InputData.PendentCoverage;
            spacing.Text = InputData.PendentSpacing;
            lineWeight.SelectedItem = InputData.LineWeight;
            useLineWeight.Checked = InputData.UseLineWeight;
            share.Checked = InputData.ShowActualSprinklerShare;
            box.Checked = InputData.ShowBoundingBox;
            sxl.Checked = InputData.ShowSxL;
            merge.Checked = InputData.MergeHatches;
        }

        void Accept()
        {
            // Every field is overwritten together, so one OK replaces all earlier choices.
            InputData.Unit = (Unit)unit.SelectedItem;
            InputData.SprinklerType = (SprinklerType)type.SelectedItem;
            InputData.PendentCoverage = coverage.Text;
            InputData.PendentSpacing = spacing.Text;
            InputData.LineWeight = (LineWeight)lineWeight.SelectedItem;
            InputData.UseLineWeight = useLineWeight.Checked;
            InputData.ShowActualSprinklerShare = share.Checked;
            InputData.ShowBoundingBox = box.Checked;
            InputData.ShowSxL = sxl.Checked;
            InputData.MergeHatches = merge.Checked;
            Ok = true;
        }

        /// <summary>
        /// Adds a label and its control as the next two cells, so the panel fills row by row.
        /// </summary>
        static void Row(TableLayoutPanel layout, string label, Control control)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true });
            layout.Controls.Add(control);
        }

        static ComboBox List(Type values)
        {
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Name = values.Name };
            foreach (var value in Enum.GetValues(values)) combo.Items.Add(value);
            // Starting on the first enum value keeps SelectedItem set until the constructor
            // applies the stored value.
            combo.SelectedIndex = 0;
            return combo;
        }

        static ComboBox Values(params string[] values)
        {
            // Default DropDown style, so the user may type values that are not in the list.
            var combo = new ComboBox();
            combo.Items.AddRange(values);
            return combo;
        }

        static CheckBox Check(string text) => new CheckBox { Text = text, AutoSize = true };
    }
}
