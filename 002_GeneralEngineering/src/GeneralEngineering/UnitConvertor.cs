/*
 * Implements a small dialog that converts length or area values in both directions between an
 * origin side and a target side. Editing either side runs its handler, which reads the value,
 * passes it to convertUnit.Convert and writes the result into the opposite boxes. For ft-in, a
 * second box holds inches, and feet and inches are combined into total inches before conversion.
 * Changing the quantity type reloads both unit lists, and changing either unit recomputes the
 * target from the origin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GeneralEngineering
{
    public class UnitConvertor : Form
    {
        /// <summary>
        /// _writingOrigin stops the origin handler while the target handler writes the origin boxes;
        /// _writingTarget does the reverse. Without them the two handlers would keep triggering
        /// each other.
        /// </summary>
        private bool _writingOrigin = false;
        private bool _writingTarget = false;
        private IContainer components = null;
        private CustomBorderTextBox origin1TextBox;
        private ComboBox originComboBox;
        private CustomBorderTextBox target1TextBox;
        private CustomBorderTextBox origin2TextBox;
        private CustomBorderTextBox target2TextBox;
        private ComboBox convertTypeComboBox;
        private Label equalLabel;
        private ComboBox targetComboBox;
        private List<string> _lineUnitsList = new List<string>();
        private List<string> _areaUnitsList = new List<string>();
        public UnitConvertor()
        {
            InitializeComponent();
            // KeyPreview sends key presses to the form first, so Escape closes it even while a
            // text box has focus.
            KeyPreview = true;
            // Centers the equals sign in the gap between the origin inches box and the target feet
            // box, and vertically on the first origin box. With the designer sizes and integer
            // division, the gap runs from 115 to 152, so x = 115 + 18 − 10 = 123 and y = 46 + 10 −
            // 11 = 45.
            equalLabel.Location = new System.Drawing.Point(origin2TextBox.Location.X + origin2TextBox.Width + (target1TextBox.Location.X - (origin2TextBox.Location.X + origin2TextBox.Width)) / 2 - equalLabel.Width / 2, origin1TextBox.Location.Y + origin1TextBox.Height / 2 - equalLabel.Height / 2);
            _lineUnitsList = new List<string> { "ft", "in", "ft-in", "m", "mm" };
            _areaUnitsList = new List<string> { "ft²", "in²", "m²", "mm²" };
        }
        private void UnitConvertor_Load(object sender, EventArgs e)
        {
            // Selecting the first type fires convertTypeComboBox_SelectedIndexChanged, which loads
            // the Length unit lists.
            convertTypeComboBox.SelectedIndex = 0;
        }
        private void originComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ft-in shows the inches box and narrows the first box to the same width; every other
            // unit hides the inches box and widens the first box to the combo width.
            if (originComboBox.SelectedItem.ToString() == "ft-in")
            {
                origin2TextBox.Visible = true;
                origin1TextBox.Width = origin2TextBox.Width;
            }
            else
            {
                origin2TextBox.Visible = false;
                origin1TextBox.Width = originComboBox.Width;
            }
            // Refills the target so the shown result matches the new origin unit.
            origin1TextBox_TextChanged(this, EventArgs.Empty);
        }
        private void targetComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (targetComboBox.SelectedItem.ToString() == "ft-in")
            {
                target2TextBox.Visible = true;
                target1TextBox.Width = target2TextBox.Width;
            }
            else
            {
                target2TextBox.Visible = false;
                target1TextBox.Width = targetComboBox.Width;
            }
            // A new target unit is also filled from the origin side; the target value is not
            // converted back.
            origin1TextBox_TextChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Also wired to origin2TextBox, so editing either the feet or the inches lands here.
        /// </summary>
        private void origin1TextBox_TextChanged(object sender, EventArgs e)
        {
            if (_writingOrigin) return;
            string origin = "";
            if (originComboBox.SelectedItem.ToString() == "ft-in")
            {
                double.TryParse(origin1TextBox.Text, out double ft);
                double.TryParse(origin2TextBox.Text, out double inch);
                // Combines feet and inches into total inches, so 5 ft and 6 in passes 66. A part
                // that cannot be parsed, or is empty, counts as 0.
                origin = (ft * 12 + inch).ToString();
                // Only when both boxes are empty is the input left empty instead of becoming 0.
                if (origin1TextBox.Text == "" && origin2TextBox.Text == "")
                {
                    origin = "";
                }
            }
            else
            {
                origin = origin1TextBox.Text;
            }
            // The target list can have no selected item, for example while the origin list is
            // reloaded before the target list; the conversion is skipped then.
            if (targetComboBox.SelectedItem != null)
            {
                _writingTarget = true;
                var result = convertUnit.Convert(origin, originComboBox.SelectedItem.ToString(), "", targetComboBox.SelectedItem.ToString(), 1);
                // An empty input is shown as empty output rather than as 0.
                if (origin == "" && result.Item1 == "0")
                {
                    result.Item1 = "";
                }
                if (origin == "" && result.Item2 == "0")
                {
                    result.Item2 = "";
                }
                target1TextBox.Text = result.Item1;
                // Item2 is written only for ft-in, the one target unit that has a second box.
                if (targetComboBox.SelectedItem.ToString() == "ft-in")
                {
                    target2TextBox.Text = result.Item2;
                }
                _writingTarget = false;
            }
        }
        /// <summary>
        /// Also wired to target2TextBox. It mirrors the origin handler in the opposite direction,
        /// writing into the origin boxes while _writingOrigin is set.
        /// </summary>
        private void target1TextBox_TextChanged(object sender, EventArgs e)
        {
            if (_writingTarget) return;
            string target;
            if (targetComboBox.SelectedItem.ToString() == "ft-in")
            {
                double.TryParse(target1TextBox.Text, out double ft);
                double.TryParse(target2TextBox.Text, out double inch);
                target = (ft * 12 + inch).ToString();
                if (target1TextBox.Text == "" && target2TextBox.Text == "")
                {
                    target = "";
                }
            }
            else
            {
                target = target1TextBox.Text;
            }
            _writingOrigin = true;
            var result = convertUnit.Convert(target, targetComboBox.SelectedItem.ToString(), "", originComboBox.SelectedItem.ToString(), 1);
            if (target == "" && result.Item1 == "0")
            {
                result.Item1 = "";
            }
            if (target == "" && result.Item2 == "0")
            {
                result.Item2 = "";
            }
            origin1TextBox.Text = result.Item1;
            if (originComboBox.SelectedItem.ToString() == "ft-in")
            {
                origin2TextBox.Text = result.Item2;
            }
            _writingOrigin = false;
        }
        private void UnitConvertor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }
        private void convertTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (convertTypeComboBox.SelectedItem == null) { return; }
            if (convertTypeComboBox.SelectedItem.ToString() == "Length")
            {
                // Setting DataSource replaces the designer items and fires each combo's
                // SelectedIndexChanged handler.
                originComboBox.DataSource = new List<string> { "ft", "in", "ft-in", "m", "mm" };
                targetComboBox.DataSource = new List<string> { "ft", "in", "ft-in", "m", "mm" };
            }
            else if (convertTypeComboBox.SelectedItem.ToString() == "Area")
            {
                originComboBox.DataSource = new List<string> { "ft²", "in²", "m²", "mm²" };
                targetComboBox.DataSource = new List<string> { "ft²", "in²", "m²", "mm²" };
            }
            // Sets the default pair, ft to in for Length or ft² to in² for Area.
            originComboBox.SelectedIndex = 0;
            targetComboBox.SelectedIndex = 1;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UnitConvertor));
            originComboBox = new ComboBox();
            convertTypeComboBox = new ComboBox();
            equalLabel = new Label();
            targetComboBox = new ComboBox();
            target2TextBox = new CustomBorderTextBox();
            origin2TextBox = new CustomBorderTextBox();
            target1TextBox = new CustomBorderTextBox();
            origin1TextBox = new CustomBorderTextBox();
            SuspendLayout();
            // originComboBox
            originComboBox.BackColor = Color.SteelBlue;
            originComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            originComboBox.FlatStyle = FlatStyle.Flat;
            originComboBox.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            originComboBox.ForeColor = Color.White;
            originComboBox.FormattingEnabled = true;
            originComboBox.Location = new Point(13, 69);
            originComboBox.Name = "originComboBox";
            originComboBox.Size = new Size(102, 24);
            originComboBox.TabIndex = 4;
            originComboBox.SelectedIndexChanged += new EventHandler(originComboBox_SelectedIndexChanged);
            // convertTypeComboBox
            convertTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            convertTypeComboBox.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            convertTypeComboBox.FormattingEnabled = true;
            convertTypeComboBox.Items.AddRange(new object[] { "Length", "Area" });
            convertTypeComboBox.Location = new Point(13, 7);
            convertTypeComboBox.Name = "convertTypeComboBox";
            convertTypeComboBox.Size = new Size(241, 24);
            convertTypeComboBox.TabIndex = 6;
            convertTypeComboBox.SelectedIndexChanged += new EventHandler(convertTypeComboBox_SelectedIndexChanged);
            // equalLabel
            equalLabel.AutoSize = true;
            equalLabel.Font = new Font("Arial", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            equalLabel.Location = new Point(121, 46);
            equalLabel.Name = "equalLabel";
            equalLabel.Size = new Size(21, 22);
            equalLabel.TabIndex = 7;
            equalLabel.Text = "=";
            equalLabel.TextAlign = ContentAlignment.MiddleCenter;
            // targetComboBox
            targetComboBox.BackColor = Color.SteelBlue;
            targetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            targetComboBox.FlatStyle = FlatStyle.Flat;
            targetComboBox.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            targetComboBox.ForeColor = Color.White;
            targetComboBox.FormattingEnabled = true;
            targetComboBox.Items.AddRange(new object[] { "1", "2", "3" });
            targetComboBox.Location = new Point(152, 69);
            targetComboBox.Name = "targetComboBox";
            targetComboBox.Size = new Size(102, 24);
            targetComboBox.TabIndex = 5;
            targetComboBox.SelectedIndexChanged += new EventHandler(targetComboBox_SelectedIndexChanged);
            // target2TextBox
            target2TextBox.Font = new Font("Arial", 9F);
            target2TextBox.ForeColor = Color.Black;
            target2TextBox.Location = new Point(206, 46);
            target2TextBox.Name = "target2TextBox";
            target2TextBox.Size = new Size(48, 21);
            target2TextBox.TabIndex = 3;
            target2TextBox.TextChanged += new EventHandler(target1TextBox_TextChanged);
            // origin2TextBox
            origin2TextBox.Font = new Font("Arial", 9F);
            origin2TextBox.ForeColor = Color.Black;
            origin2TextBox.Location = new Point(67, 46);
            origin2TextBox.Name = "origin2TextBox";
            origin2TextBox.Size = new Size(48, 21);
            origin2TextBox.TabIndex = 1;
            origin2TextBox.TextChanged += new EventHandler(origin1TextBox_TextChanged);
            // target1TextBox
            target1TextBox.Font = new Font("Arial", 9F);
            target1TextBox.ForeColor = Color.Black;
            target1TextBox.Location = new Point(152, 46);
            target1TextBox.Name = "target1TextBox";
            target1TextBox.Size = new Size(48, 21);
            target1TextBox.TabIndex = 2;
            target1TextBox.TextChanged += new EventHandler(target1TextBox_TextChanged);
            // origin1TextBox
            origin1TextBox.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            origin1TextBox.ForeColor = Color.Black;
            origin1TextBox.Location = new Point(13, 46);
            origin1TextBox.Name = "origin1TextBox";
            origin1TextBox.Size = new Size(48, 21);
            origin1TextBox.TabIndex = 0;
            origin1TextBox.TextChanged += new EventHandler(origin1TextBox_TextChanged);
            // UnitConvertor
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.WhiteSmoke;
            ClientSize = new Size(265, 105);
            Controls.Add(targetComboBox);
            Controls.Add(equalLabel);
            Controls.Add(convertTypeComboBox);
            Controls.Add(target2TextBox);
            Controls.Add(origin2TextBox);
            Controls.Add(target1TextBox);
            Controls.Add(originComboBox);
            Controls.Add(origin1TextBox);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = "UnitConvertor";
            Text = "Unit Converter";
            Load += new EventHandler(UnitConvertor_Load);
            KeyDown += new KeyEventHandler(UnitConvertor_KeyDown);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
