/*
 * Lets the user pick a sprinkler head block from a side database, preview it, view or edit its
 * spec attributes, set a scale, and hand back a scaled BlockReference for the caller to place. The
 * constructors fill four category list boxes plus a sorted combined list, and cache each
 * category's names; valve_Load then lays out the controls at runtime and stacks the four category
 * lists exactly over the combined list. The menu buttons show one list in that shared spot, and
 * most handlers find the active list by testing Visible in the order All, Standard, Extended,
 * Residential, Dry. Remove mode swaps in a checked list built from a snapshot of the active list,
 * and deleting removes names from the lists and the side database. Edit, Apply and Cancel work
 * through a spec snapshot. Insert fills the public fields BlockToJig, BlockImage, Spec and
 * insertionFile, then closes the form.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;

using NSVLibUtils;
using NSVLIBConstants;
using NSVLIBConstants.Enums;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Image = System.Drawing.Image;

namespace InsertBlocks
{
    /// <summary>
    /// Results are passed back through public fields that are set only by the Insert button. If the
    /// form closes any other way, BlockToJig stays null.
    /// </summary>
    public class SprinklerHeadsForm : Form
    {
        /// <summary>
        ///       Handler for Sprinkler
        ///  (for Standard Spray, Extended Coverage, Residential(Portable..) and Dry)     
        /// </summary>
       
        private ListBox standardSprayListBox { get; set; } = new ListBox();

        /// <summary>
        /// The four category list boxes are created here rather than in InitializeComponent.
        /// valve_Load gives each one the combined list's location, size and style and adds it to
        /// Controls, so switching category swaps lists in the same place.
        /// </summary>
        private ListBox extendedCoverageListBox = new ListBox();

        private ListBox residentialListBox = new ListBox();

        private ListBox dryListBox = new ListBox();
        /// <summary>
        /// Cached block names for each category, taken from the side database. They are reloaded on
        /// every search. In the All view they decide which category a selected name belongs to,
        /// when inserting and when deleting.
        /// </summary>
        private List<string> standardBlkNames { get; set; } = new List<string>();
        private List<string> extendedBlkNames = new List<string>();
        private List<string> residentialBlkNames = new List<string>();
        private List<string> dryBlkNames = new List<string>();
        /// <summary>
        /// Names from the list that was active when remove mode started. search_TextChanged filters
        /// these names while the checked list is showing, and they are not reloaded from the
        /// database.
        /// </summary>
        private List<string> checkedBlkNames = new List<string>();


        /// <summary>
        /// The list box that was visible when remove mode started. Delete and cancel make it
        /// visible again, because removeButton_Click hides the combined list.
        /// </summary>
        private ListBox _lstbxToRemove = new ListBox();

        /// <summary>
        /// Names the user has checked in remove mode, kept by checkedlstbox_valves_ItemCheck.
        /// Filtering clears the checked list's items, so this list is what restores the check marks
        /// afterwards. It is cleared only by cancleRemoveButton_Click.
        /// </summary>
        private List<string> checkedItems = new List<string>();
        private string _blockname;
        /// <summary>
        /// Spec values read from the form when Insert is clicked, keyed Make, Temperature, Size, K
        /// Factor, Finish and Response.
        /// </summary>
        public Dictionary<string, string> Spec = new Dictionary<string, string>();
        /// <summary>
        /// Snapshot of the spec fields taken when Edit is clicked, and used by Cancel to restore
        /// them. It stays empty until the first Edit.
        /// </summary>
        private Dictionary<string, string> _sprinklerSpec = new Dictionary<string, string>();
        /// <summary>
        /// Built by buttInsert_Click at the origin, with a uniform scale from the scale box.
        /// </summary>
        public BlockReference BlockToJig;

        public Image BlockImage;

        /// <summary>
        /// Category label of the inserted block: "StandardSpray", "ExtendedCoverage", "Residential"
        /// or "Dry".
        /// </summary>
        public string insertionFile;
        /// <summary>
        /// True for the parameterless constructor. False when an orientation is given, which
        /// filters every name query by that orientation and hides the add and remove buttons.
        /// </summary>
        private bool _useFullFeature = true;
        private bool _formClosing;
        public List<string> blockList;
        /// <summary>
        /// Named dictionary key passed to every DatabaseUtils side-database call.
        /// </summary>
        private string _namedDictionary = "NSV_SprinklerHeads";
        /// <summary>
        /// When not null, replaces the Insert button's caption on load.
        /// </summary>
        private string _btnText;

        /// <summary>
        /// Orientation filter. Only the second constructor sets it, and it is read only when
        /// _useFullFeature is false.
        /// </summary>
        private SprinklerOrientation _sprinklerOrientation;

        private System.ComponentModel.IContainer components = null;
        private PictureBox PicBox;
        private Button buttInsert;
        private ListBox lstBoxAllCategories;
        private Label lblScale;
        private CustomBorderTextBox txtBoxScale;
        private GroupBox grBoxPreview;
        private CustomBorderTextBox searchCustomBorderTextBox;
        private Label searchLabel;
        private Button addButton;
        private Button removeButton;
        private CheckedListBox checkedlstbox_valves;
        private Button deleteButton;
        private Button cancleRemoveButton;
        private Panel menuPanel;
        private Panel portablePanel;
        private Button portableButton;
        private Panel waterPanel;
        private Panel valvePanel;
        private Panel allPanel;
        private Button waterButton;
        private Button valveButton;
        private Button allButton;
        private Panel dryPanel;
        private Button dryButton;
        private ComboBox sizeCombo;
        private ComboBox kfactorCombo;
        private Label makeLabel;
        private Label sizeLabel;
        private Label kfactorLabel;
        private Label tempLabel;
        private Label responseLabel;
        private Label finishLabel;
        private ComboBox finishCombo;
        private ComboBox responseCombo;
        private TextBox makeCombo;
        private TextBox tempCombo;
        private Button CancelButton;
        private Button EditButton;
        private GroupBox AttGroupBox;
        private Button applyButton;

        /// <summary>
        /// Opens the dialog with every sprinkler head. InitializeComponent must run before
        /// LoadBlockNames, which adds items to lstBoxAllCategories. KeyPreview lets the form see
        /// Escape before the focused control does.
        /// </summary>
        public SprinklerHeadsForm(string btnText = null)
        {
            _useFullFeature = true;
            InitializeComponent();
            KeyPreview = true;
            blockList = new List<string>();
            lblScale.BackColor = Color.Transparent;
            _btnText = btnText;
            // Fills the list boxes straight from the side database; the name caches below are
            // filled by separate queries.
            LoadBlockNames();

            FormClosing += MyForm_FormClosing;

            // Each category is queried again for the cached name lists, which are used for
            // category lookups and for search.
            standardBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.StandardSpray, new HeadsAddress(), _namedDictionary);
            extendedBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.ExtendedCoverage, new HeadsAddress(), _namedDictionary);
            residentialBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Residential, new HeadsAddress(), _namedDictionary);
            dryBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Dry, new HeadsAddress(), _namedDictionary);
            // The preview group box gets a custom border and caption colour through this Paint
            // handler.
            grBoxPreview.Paint += blueGroupBox_Paint;
        }

        /// <summary>
        /// Opens the dialog with only the heads of one orientation. Add and remove are hidden
        /// later, in valve_Load.
        /// </summary>
        public SprinklerHeadsForm(SprinklerOrientation spType, string btnText = null)
        {
            // Both fields must be set before LoadBlockNames, which reads them to choose the
            // filtered query.
            _useFullFeature = false;
            _sprinklerOrientation = spType;
            InitializeComponent();
            KeyPreview = true;
            blockList = new List<string>();
            lblScale.BackColor = Color.Transparent;
            _btnText = btnText;
            LoadBlockNames();

            FormClosing += MyForm_FormClosing;

            standardBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.StandardSpray, new HeadsAddress(), _namedDictionary, spType);
            extendedBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.ExtendedCoverage, new HeadsAddress(), _namedDictionary, spType);
            residentialBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Residential, new HeadsAddress(), _namedDictionary, spType);
            dryBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Dry, new HeadsAddress(), _namedDictionary, spType);

            grBoxPreview.Paint += blueGroupBox_Paint;
        }

        private void blueGroupBox_Paint(object sender, PaintEventArgs e)
        {
            GroupBox g = sender as GroupBox;
            // Caption in dark blue (21, 87, 138) and border in SteelBlue.
            DrawGroupBox(g, e.Graphics, Color.FromArgb(21, 87, 138), Color.SteelBlue);
        }

        /// <summary>
        /// Paints the whole group box by hand. It clears it to the form's background, writes the
        /// caption at the left padding, then draws left, right and bottom edges and a top edge
        /// split in two around the caption. The top edge is dropped by half the caption height so
        /// it passes through the text's middle.
        /// </summary>
        private void DrawGroupBox(GroupBox box, Graphics g, Color textColor, Color borderColor)
        {
            // box is null when the Paint sender was not a GroupBox; nothing is drawn then.
            if (box != null)
            {
                Brush textBrush = new SolidBrush(textColor);
                Brush borderBrush = new SolidBrush(borderColor);
                Pen borderPen = new Pen(borderBrush);
                SizeF strSize = g.MeasureString(box.Text, box.Font);
                // Example: a caption 15 px high gives an offset of (int)7.5 = 7, so a 139 px high
                // box gets a border rectangle from y 7 with height 139 - 7 - 1 = 131.
                Rectangle rect = new Rectangle(box.ClientRectangle.X, box.ClientRectangle.Y + (int)(strSize.Height / 2), box.ClientRectangle.Width - 1, box.ClientRectangle.Height - (int)(strSize.Height / 2) - 1);

                g.Clear(this.BackColor);
                g.DrawString(box.Text, box.Font, textBrush, box.Padding.Left, 0);

                // Drawing Border
                g.DrawLine(borderPen, rect.Location, new Point(rect.X, rect.Y + rect.Height));
                g.DrawLine(borderPen, new Point(rect.X + rect.Width, rect.Y), new Point(rect.X + rect.Width, rect.Y + rect.Height));
                g.DrawLine(borderPen, new Point(rect.X, rect.Y + rect.Height), new Point(rect.X + rect.Width, rect.Y + rect.Height));
                // The top edge is two segments: from the left corner to the padding, then from the
                // caption's right end to the right corner, which leaves a gap for the text.
                g.DrawLine(borderPen, new Point(rect.X, rect.Y), new Point(rect.X + box.Padding.Left, rect.Y));
                g.DrawLine(borderPen, new Point(rect.X + box.Padding.Left + (int)(strSize.Width), rect.Y), new Point(rect.X + rect.Width, rect.Y));
            }
        }

        /// <summary>
        /// Only resets the flag; closing goes ahead unchanged.
        /// </summary>
        private void MyForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _formClosing = false;
        }

        /// <summary>
        /// Load handler, run once before the form is first shown. It positions and sizes controls
        /// from runtime measurements, selects the first head, fills the spec pickers and sets up
        /// the category lists. Layout steps depend on each other's results, so their order matters.
        /// </summary>
        private void valve_Load(object sender, EventArgs e)
        {
            if (_btnText != null)
            {
                buttInsert.Text = _btnText;
            }

            // Makes the response drop-down 1.5 times as wide as the box so the long entries fit;
            // for example 116 px becomes 174 px.
            responseCombo.DropDownWidth = Convert.ToInt32(responseCombo.Width * 1.5);

            // Places the list 5 % of the menu width to the right of the menu. With a 164 px menu
            // at x 0, that is 0 + 164 + Convert.ToInt32(8.2) = 172.
            lstBoxAllCategories.Location = new Point(menuPanel.Location.X + menuPanel.Width + Convert.ToInt32(menuPanel.Width*0.05), 38);
            lstBoxAllCategories.Size = new Size(156, 186);

            grBoxPreview.BackColor = Color.Transparent;

            // The saved scale comes from user settings, which txtBoxScale_Leave writes back.
            txtBoxScale.Text = Properties.Settings.Default.scaleSetting.ToString();            
            

            // Selecting index 0 raises lstbox_valves_SelectedIndexChanged, which loads the
            // thumbnail and spec. On an empty list the assignment throws, and the message is shown
            // instead.
            try 
            {
                lstBoxAllCategories.SelectedIndex = 0;
            }
                      
            catch 
            {
                MessageBox.Show("Can't find any side database, Please report this bug!");
            }

            // When nothing is selected, SelectedItem is null and ToString throws. The empty catch
            // leaves the preview blank.
            try
            {
                BlockThumbnail(lstBoxAllCategories.SelectedItem.ToString());
            }
            
            catch
            {
              
            }

            

            // Horizontal gap in pixels between the list and the preview and spec groups.
            int start = 20;

            lstBoxAllCategories.ForeColor = Color.White;
            lstBoxAllCategories.BackColor = Color.SteelBlue;
            lstBoxAllCategories.Font = new Font("Calibri", 13.0f, FontStyle.Regular);

            checkedlstbox_valves.ForeColor = Color.White;
            checkedlstbox_valves.BackColor = Color.SteelBlue;
            checkedlstbox_valves.Font = new Font("Calibri", 13.0f, FontStyle.Regular);
            checkedlstbox_valves.SelectedIndexChanged += new System.EventHandler(checkedlstbox_valves_SelectedIndexChanged);

            // Must come after the font change above, because the measurement uses the list's font.
            // The returned width places the groups on the right.
            int start_PicBox = FitListBoxWidth();

            grBoxPreview.Location = new Point(lstBoxAllCategories.Location.X + start_PicBox + start, lstBoxAllCategories.Location.Y);

            // lblScale is moved only further down, so this uses its position from
            // InitializeComponent.
            AttGroupBox.Location = new Point(lstBoxAllCategories.Location.X + start_PicBox + start, lblScale.Location.Y + lblScale.Height * 2 + 20);
            AttGroupBox.Width = buttInsert.Width;

            buttInsert.Location = new Point(grBoxPreview.Location.X, grBoxPreview.Location.Y + grBoxPreview.Height + 10);
            buttInsert.Width = grBoxPreview.Width;

            deleteButton.Width = buttInsert.Width;

            lblScale.Location = new Point(grBoxPreview.Location.X, buttInsert.Location.Y + buttInsert.Height + start / 2);

            txtBoxScale.Location = new Point(lblScale.Location.X + lblScale.Width + Convert.ToInt32(lblScale.Width / 3), buttInsert.Location.Y + buttInsert.Height + start / 2);
            AttGroupBox.Width = buttInsert.Width;

            AutoSize = false;

            // Form width is the preview's right edge plus 5 %. For example, a preview ending at
            // 827 px gives 827 + 41 = 868.
            this.Width = grBoxPreview.Location.X + grBoxPreview.Width;
            this.Width+= Convert.ToInt32(this.Width * 0.05);

            // List height is chosen so its bottom lines up just below the spec group's bottom,
            // leaving room for the remove and add buttons under it.
            lstBoxAllCategories.Height = AttGroupBox.Location.Y + Convert.ToInt32(AttGroupBox.Height) - Convert.ToInt32(removeButton.Height*2.3);

            searchLabel.Location = new Point(lstBoxAllCategories.Location.X, searchLabel.Location.Y);
            // Places the search box just above the list, with a gap of 10 % of its own height, and
            // right of the label.
            searchCustomBorderTextBox.Location = new Point(searchLabel.Location.X + searchLabel.Width 
                                                    , lstBoxAllCategories.Location.Y- searchCustomBorderTextBox.Height - Convert.ToInt32(searchCustomBorderTextBox.Height * 0.1));
            searchCustomBorderTextBox.Width = 150;
            // The filtering handler is attached here, not in InitializeComponent, so typing
            // re-filters the active list.
            searchCustomBorderTextBox.TextChanged += new EventHandler(search_TextChanged);
            searchLabel.Location = new Point(searchLabel.Location.X, searchCustomBorderTextBox.Location.Y + Convert.ToInt32(searchCustomBorderTextBox.Height*0.1));

            removeButton.Location = new Point(lstBoxAllCategories.Location.X, lstBoxAllCategories.Location.Y + lstBoxAllCategories.Height + removeButton.Height / 3);
            addButton.Location = new Point(removeButton.Location.X + removeButton.Width + 2, removeButton.Location.Y);
            // Height fits whichever reaches lower: the list plus 1.2 button heights, or the spec
            // group plus 10 % of its height. Another 5 % is then added.
            this.Height = Math.Max(lstBoxAllCategories.Location.Y + lstBoxAllCategories.Height + Convert.ToInt32 (removeButton.Height*1.2), AttGroupBox.Location.Y+ AttGroupBox.Height+ Convert.ToInt32(AttGroupBox.Height * 0.1));

            this.Height += Convert.ToInt32(this.Height * 0.05);

            // The remove-mode checked list and the cancel button share their spot with the list
            // and the remove button; only one of each pair is visible at a time.
            checkedlstbox_valves.Location = lstBoxAllCategories.Location;
            cancleRemoveButton.Location = removeButton.Location;

            checkedlstbox_valves.Visible = false;
            deleteButton.Visible = false;
            cancleRemoveButton.Visible = false;

            // The All view is the start state, so the category lists start hidden.
            standardSprayListBox.Visible = false;
            extendedCoverageListBox.Visible = false;
            residentialListBox.Visible = false;
            dryListBox.Visible = false;

            standardSprayListBox.ForeColor = lstBoxAllCategories.ForeColor;
            standardSprayListBox.Font = lstBoxAllCategories.Font;
            standardSprayListBox.BackColor = lstBoxAllCategories.BackColor;

            standardSprayListBox.Location = lstBoxAllCategories.Location;
            standardSprayListBox.Size = lstBoxAllCategories.Size;

            // The index is set before the handler is attached, so no preview or spec lookup runs
            // for the hidden lists here.
            if (standardSprayListBox.Items.Count > 0)
            {
                standardSprayListBox.SelectedIndex = 0;
            }


            // Every list box shares one selection handler, which uses the sender to know which
            // list changed.
            standardSprayListBox.SelectedIndexChanged += new System.EventHandler(this.lstbox_valves_SelectedIndexChanged);

            this.Controls.Add(this.standardSprayListBox);

            extendedCoverageListBox.ForeColor = lstBoxAllCategories.ForeColor;
            extendedCoverageListBox.Font = lstBoxAllCategories.Font;
            extendedCoverageListBox.BackColor = lstBoxAllCategories.BackColor;

            extendedCoverageListBox.Location = lstBoxAllCategories.Location;
            extendedCoverageListBox.Size = lstBoxAllCategories.Size;

            if (extendedCoverageListBox.Items.Count > 0)
            {
                extendedCoverageListBox.SelectedIndex = 0;
            }

            extendedCoverageListBox.SelectedIndexChanged += new System.EventHandler(this.lstbox_valves_SelectedIndexChanged);

            this.Controls.Add(this.extendedCoverageListBox);

            residentialListBox.ForeColor = lstBoxAllCategories.ForeColor;
            residentialListBox.Font = lstBoxAllCategories.Font;
            residentialListBox.BackColor = lstBoxAllCategories.BackColor;

            residentialListBox.Location = lstBoxAllCategories.Location;
            residentialListBox.Size = lstBoxAllCategories.Size;

            if (residentialListBox.Items.Count > 0)
            {
                residentialListBox.SelectedIndex = 0;
            }

            residentialListBox.SelectedIndexChanged += new System.EventHandler(lstbox_valves_SelectedIndexChanged);

            this.Controls.Add(this.residentialListBox);

            dryListBox.ForeColor = lstBoxAllCategories.ForeColor;
            dryListBox.Font = lstBoxAllCategories.Font;
            dryListBox.BackColor = lstBoxAllCategories.BackColor;

            dryListBox.Location = lstBoxAllCategories.Location;
            dryListBox.Size = lstBoxAllCategories.Size;

            if (dryListBox.Items.Count > 0)
            {
                dryListBox.SelectedIndex = 0;
            }

            dryListBox.SelectedIndexChanged += new System.EventHandler(this.lstbox_valves_SelectedIndexChanged);

            this.Controls.Add(dryListBox);

            valveButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(13, 116, 194);

            // The menu strip is stretched to the form's final height.
            menuPanel.Height = this.Height;


            // The size, K-factor, finish and response pickers offer fixed lists. Attribute values
            // are matched against them as exact strings, and any value not in a list leaves that
            // picker unselected.
            sizeCombo.Items.Add("1/2");
            sizeCombo.Items.Add("3/4");
            sizeCombo.Items.Add("1");

            // K-factors are compared as text, so an attribute of "8.0" would not match the "8"
            // entry.
            kfactorCombo.Items.Add("5.6");
            kfactorCombo.Items.Add("8");
            kfactorCombo.Items.Add("11.2");
            kfactorCombo.Items.Add("14");
            kfactorCombo.Items.Add("16.8");
            kfactorCombo.Items.Add("25.2");
            kfactorCombo.Items.Add("2.8");
            kfactorCombo.Items.Add("3");
            kfactorCombo.Items.Add("3.8");
            kfactorCombo.Items.Add("4");
            kfactorCombo.Items.Add("4.1");
            kfactorCombo.Items.Add("4.2");
            kfactorCombo.Items.Add("4.3");
            kfactorCombo.Items.Add("4.4");
            kfactorCombo.Items.Add("4.9");
            kfactorCombo.Items.Add("5.2");
            kfactorCombo.Items.Add("5.8");

            finishCombo.Items.Add("WHITE");
            finishCombo.Items.Add("BRASS");
            finishCombo.Items.Add("CHROME");

            responseCombo.Items.Add("STANDARD RESPONSE");
            responseCombo.Items.Add("QUICK RESPONSE");
            responseCombo.Items.Add("FAST RESPONSE");


            // Reads the attributes of existing references to the selected block in the current
            // drawing. When found, they are shown read-only with the Edit button. The selection
            // made at startup has already run the selection handler, which also handles the null
            // case.
            try
            {
                Dictionary<string, string> Att = AttributeUtils.GetSimilarBlockRefAttributes(lstBoxAllCategories.SelectedItem.ToString());

                if (Att != null)
                {
                    makeCombo.Text = Att["Make"];
                    tempCombo.Text = Att["Temperature"];
                    if (sizeCombo.Items.Contains(Att["Size"]))
                    {
                        sizeCombo.SelectedItem = Att["Size"];
                    }

                    else
                    {
                        sizeCombo.SelectedIndex = -1;
                    }

                    if (kfactorCombo.Items.Contains(Att["K Factor"]))
                    {
                        kfactorCombo.SelectedItem = Att["K Factor"];
                    }

                    else
                    {
                        kfactorCombo.SelectedIndex = -1;
                    }

                    if (finishCombo.Items.Contains(Att["Finish"]))
                    {
                        finishCombo.SelectedItem = Att["Finish"];
                    }

                    else
                    {
                        finishCombo.SelectedIndex = -1;
                    }

                    if (responseCombo.Items.Contains(Att["Response"]))
                    {
                        responseCombo.SelectedItem = Att["Response"];
                    }

                    else
                    {
                        responseCombo.SelectedIndex = -1;
                    }

                    makeCombo.Enabled = false;
                    sizeCombo.Enabled = false;
                    kfactorCombo.Enabled = false;
                    tempCombo.Enabled = false;
                    finishCombo.Enabled = false;
                    responseCombo.Enabled = false;

                    EditButton.Visible = true;
                }


            }

            catch (Exception err)
            {
                // The exception message is compared character for character with the text thrown
                // by AttributeUtils. When it matches, the block is treated as new and the fields
                // are cleared and left editable. Any exception hides the Edit button.
                if (err.Message == "Current Database dose not contain this block!")
                {
                    //then we have new block

                    makeCombo.Enabled = true;
                    sizeCombo.Enabled = true;
                    kfactorCombo.Enabled = true;
                    tempCombo.Enabled = true;
                    finishCombo.Enabled = true;
                    responseCombo.Enabled = true;

                    makeCombo.Text = "";
                    sizeCombo.SelectedIndex = -1;
                    kfactorCombo.SelectedIndex = -1;
                    tempCombo.Text = "";
                    finishCombo.SelectedIndex = -1;
                    responseCombo.SelectedIndex = -1;
                }

                EditButton.Visible = false;
            }


            // Apply takes Edit's place, and Cancel sits to its right with a 5 % gap; an 85 px
            // Apply button puts Cancel 89 px further right.
            applyButton.Location= EditButton.Location;
            CancelButton.Location = new Point(applyButton.Location.X + Convert.ToInt32(applyButton.Width * 1.05), applyButton.Location.Y);

            applyButton.Visible = false;
            CancelButton.Visible = false;

            // In orientation mode the side database cannot be changed from this form.
            if (!_useFullFeature)
            {
                removeButton.Visible = false;
                addButton.Visible = false;
            }

        }

        /// <summary>
        /// Reloads every category's names from the side database, using the orientation filter in
        /// restricted mode. It picks the visible list by fixed priority, keeps names containing the
        /// search text without regard to case, and refills that list. Add, remove, cancel and the
        /// menu buttons also call it, so with an empty search box it refreshes the whole list.
        /// </summary>
        private void search_TextChanged(object sender, EventArgs e)
        {
            string searchText = searchCustomBorderTextBox.Text;

            List<string> blkNames = new List<string>();

            // A throwaway list used only when no known list is visible; refilling it then has no
            // visible effect.
            ListBox visibleListBox = new ListBox();

            List<string> validNames = new List<string>();

            if (_useFullFeature)
            {
                standardBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.StandardSpray, new HeadsAddress(), _namedDictionary);
                extendedBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.ExtendedCoverage, new HeadsAddress(), _namedDictionary);
                residentialBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Residential, new HeadsAddress(), _namedDictionary);
                dryBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Dry, new HeadsAddress(), _namedDictionary);
            }


            else
            {
                standardBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.StandardSpray, new HeadsAddress(), _namedDictionary,_sprinklerOrientation);
                extendedBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.ExtendedCoverage, new HeadsAddress(), _namedDictionary, _sprinklerOrientation);
                residentialBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Residential, new HeadsAddress(), _namedDictionary, _sprinklerOrientation);
                dryBlkNames = DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Dry, new HeadsAddress(), _namedDictionary, _sprinklerOrientation);
            }



            if (lstBoxAllCategories.Visible)
            {
                visibleListBox = lstBoxAllCategories;
                // The All view merges all four categories and sorts them. A name stored under two
                // categories appears twice.
                validNames = standardBlkNames.Concat(extendedBlkNames).Concat(residentialBlkNames).Concat(dryBlkNames).ToList();
                validNames.Sort();
            }

            else if (standardSprayListBox.Visible)
            {
                visibleListBox = standardSprayListBox;
                validNames = standardBlkNames;
            }

            else if (extendedCoverageListBox.Visible)
            {
                visibleListBox = extendedCoverageListBox;
                validNames = extendedBlkNames;
            }

            else if (residentialListBox.Visible)
            {
                visibleListBox = residentialListBox;
                validNames = residentialBlkNames;
            }

            else if (dryListBox.Visible)
            {
                visibleListBox = dryListBox;
                validNames = dryBlkNames;
            }

            else if (checkedlstbox_valves.Visible)
            {
                // CheckedListBox derives from ListBox, so the remove-mode list can be handled
                // through the same variable.
                visibleListBox = checkedlstbox_valves;
                validNames = checkedBlkNames;
            }



            foreach (string name in validNames)
            {
                // Case-insensitive substring test; for example, "ec" matches "Pendent EC".
                if (name.ToLower().Contains(searchText.ToLower()))
                {
                    blkNames.Add(name);
                }
            }

            // Items.Clear drops check marks, so each name found in checkedItems is checked again.
            // SetItemChecked raises ItemCheck, which adds the name to checkedItems once more; this
            // is why unchecking removes every copy.
            if (checkedlstbox_valves.Visible)
            {
                checkedlstbox_valves.Items.Clear();

                foreach (string name in blkNames)
                {
                    checkedlstbox_valves.Items.Add(name);
                    if (checkedItems.Contains(name))
                    {
                        int index = checkedlstbox_valves.Items.IndexOf(name);
                        checkedlstbox_valves.SetItemChecked(index, true);
                    }
                }

                if (checkedlstbox_valves.Items.Count != 0)
                {
                    PicBox.Visible = true;
                    // Selecting the first match raises the selection handler, which refreshes the
                    // preview.
                    checkedlstbox_valves.SelectedIndex = 0;
                }

                else
                {
                    PicBox.Visible = false;
                }
            }


            else
            {
                visibleListBox.Items.Clear();

                foreach (string name in blkNames)
                {
                    visibleListBox.Items.Add(name);
                }

                if (visibleListBox.Items.Count != 0)
                {
                    PicBox.Visible = true;
                    // Selecting the first match raises lstbox_valves_SelectedIndexChanged, which
                    // reloads the thumbnail and spec. An empty result hides the preview instead.
                    visibleListBox.SelectedIndex = 0;
                }

                else
                {
                    PicBox.Visible = false;
                }
            }





        }

        /// <summary>
        /// Measures every item in the combined list with its font, sets the list's width and
        /// returns it. The width is the larger of the widest item plus 40 px and three times the
        /// menu width.
        /// </summary>
        private int FitListBoxWidth()
        {

            // find out the maximum width of all items
            Graphics g1 = lstBoxAllCategories.CreateGraphics();
            float maxStrWidth = 0;

            for (int i = 0; i < lstBoxAllCategories.Items.Count; i++)
            {
                float strWidth = g1.MeasureString(lstBoxAllCategories.Items[i].ToString(), lstBoxAllCategories.Font).Width;
                if (strWidth > maxStrWidth)
                {
                    maxStrWidth = strWidth;
                }
            }

            int wrange = 40;

            // Example: with a 164 px menu the floor is 492. A widest item of 300 px gives max(340,
            // 492) = 492, so only items wider than 452 px widen the list.
            int picW = Math.Max((int)maxStrWidth + wrange, menuPanel.Width *3);

            this.lstBoxAllCategories.Width = picW;

            return picW;


        }

        /// <summary>
        /// Fills each category list box from the side database, filtered by orientation when
        /// _useFullFeature is false. It then builds the combined list from those four lists' items,
        /// so the category lists must be filled first.
        /// </summary>
        private void LoadBlockNames()

        {
            if (_useFullFeature)
            {
                foreach(string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.StandardSpray, new HeadsAddress(), _namedDictionary))
                {
                    standardSprayListBox.Items.Add(s);
                }

                foreach (string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.ExtendedCoverage, new HeadsAddress(), _namedDictionary))
                {
                    extendedCoverageListBox.Items.Add(s);
                }

                foreach (string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Residential, new HeadsAddress(), _namedDictionary))
                {
                    residentialListBox.Items.Add(s);
                }

                foreach (string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Dry, new HeadsAddress(), _namedDictionary))
                {
                    dryListBox.Items.Add(s);
                }
            }

            else
            {              

                foreach (string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.StandardSpray, new HeadsAddress(), _namedDictionary,_sprinklerOrientation))
                {
                    standardSprayListBox.Items.Add(s);
                }

                foreach (string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.ExtendedCoverage, new HeadsAddress(), _namedDictionary, _sprinklerOrientation))
                {
                    extendedCoverageListBox.Items.Add(s);
                }

                foreach (string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Residential, new HeadsAddress(), _namedDictionary, _sprinklerOrientation))
                {
                    residentialListBox.Items.Add(s);
                }

                foreach (string s in DatabaseUtils.GetBlockNamesFromSideDb(SprinklerCategoryName.Dry, new HeadsAddress(), _namedDictionary, _sprinklerOrientation))
                {
                    dryListBox.Items.Add(s);
                }
            }


            List<string> allBlks = new List<string>();

            allBlks.AddRange(standardSprayListBox.Items.Cast<object>().Select(x => x.ToString()).ToList());
            allBlks.AddRange(extendedCoverageListBox.Items.Cast<object>().Select(x => x.ToString()).ToList());
            allBlks.AddRange(residentialListBox.Items.Cast<object>().Select(x => x.ToString()).ToList());
            allBlks.AddRange(dryListBox.Items.Cast<object>().Select(x => x.ToString()).ToList());

            // The combined list is sorted once here. Names added later are appended at its end
            // until a search refresh rebuilds it.
            allBlks.Sort();

            foreach (string blk in allBlks)
            {

                lstBoxAllCategories.Items.Add(blk);
            }



        }

        /// <summary>
        /// Finishes the dialog. It saves any pending spec edit, works out the selected block and
        /// its category, checks the scale text and builds a BlockReference at the origin, then
        /// closes the form for the caller to read the public fields.
        /// </summary>
        private void buttInsert_Click(object sender, EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;


            // If an edit is open, its values are applied before insertion, so the drawing and Spec
            // agree.
            if (applyButton.Visible)
            {
                applyButton_Click(this, EventArgs.Empty);
            }

            // In the All view the category comes from the cached name lists; the first list
            // containing the name wins.
            if (standardSprayListBox.Visible || (lstBoxAllCategories.Visible && standardBlkNames.Contains(lstBoxAllCategories.SelectedItem.ToString())))
            {
                insertionFile = "StandardSpray";
                _blockname = standardSprayListBox.SelectedItem.ToString();
            }

            else if (extendedCoverageListBox.Visible || (lstBoxAllCategories.Visible && extendedBlkNames.Contains(lstBoxAllCategories.SelectedItem.ToString())))
            {
                insertionFile = "ExtendedCoverage";
                _blockname = extendedCoverageListBox.SelectedItem.ToString();
            }

            else if (residentialListBox.Visible || (lstBoxAllCategories.Visible && residentialBlkNames.Contains(lstBoxAllCategories.SelectedItem.ToString())))
            {
                insertionFile = "Residential";
                _blockname = residentialListBox.SelectedItem.ToString();
            }

            else if (dryListBox.Visible || (lstBoxAllCategories.Visible && dryBlkNames.Contains(lstBoxAllCategories.SelectedItem.ToString())))
            {
                insertionFile = "Dry";
                _blockname = dryListBox.SelectedItem.ToString();
            }

            // In the All view the name always comes from the combined list, replacing whatever a
            // category branch above set.
            if (lstBoxAllCategories.Visible)
            {
                _blockname = lstBoxAllCategories.SelectedItem.ToString();
            }

            // Blank text or exactly "0" becomes "1". Text that is not a number still makes
            // double.Parse throw below, because the Leave handler only shows a message.
            if(string.IsNullOrEmpty(txtBoxScale.Text) || string.IsNullOrWhiteSpace(txtBoxScale.Text) || txtBoxScale.Text=="0")
            {
                txtBoxScale.Text = "1";
            }
            
            Spec = GetSpecValuesFromForm();

            // Resolves the block definition's ObjectId from its name. The reference below is built
            // from it.
            ObjectId bId = BlockDefs.GetNSVBlock(_blockname);

            BlockToJig = new BlockReference(Point3d.Origin, bId);

            BlockImage = PicBox.Image;

            // Scale3d with one value scales X, Y and Z equally; for example "2.5" gives (2.5, 2.5,
            // 2.5).
            BlockToJig.ScaleFactors = new Scale3d(double.Parse(txtBoxScale.Text));

            Close();
        }

        /// <summary>
        /// Shared selection handler for the combined list and the four category lists;
        /// menuButton_Click also calls it directly with a list as sender. It closes any open edit,
        /// then loads the thumbnail and the spec of the new selection.
        /// </summary>
        private void lstbox_valves_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox lstbox_valves = sender as ListBox;

            // Cancelling first restores the snapshot and locks the fields, so unapplied edits are
            // not carried over to the next block.
            if (applyButton.Visible)
            {
                CancelButton_Click(sender, EventArgs.Empty);
            }

            // The index is -1 when the list is empty or its selection was cleared; the preview is
            // hidden then.
            if (lstbox_valves.SelectedIndex != -1)
            {
                PicBox.Visible = true;

                BlockThumbnail(lstbox_valves.SelectedItem.ToString());

                try
                {
                    // A non-null result means references to this block already exist in the
                    // drawing, so their values are shown read-only. Null means a block not used
                    // yet, so the fields are cleared and made editable for a new spec.
                    Dictionary<string, string> Att = AttributeUtils.GetSimilarBlockRefAttributes(lstbox_valves.SelectedItem.ToString());

                    if (Att != null)
                    {
                        makeCombo.Text = Att["Make"];
                        tempCombo.Text = Att["Temperature"];
                        if (sizeCombo.Items.Contains(Att["Size"]))
                        {
                            sizeCombo.SelectedItem = Att["Size"];
                        }

                        else
                        {
                            sizeCombo.SelectedIndex = -1;
                        }

                        if (kfactorCombo.Items.Contains(Att["K Factor"]))
                        {
                            kfactorCombo.SelectedItem = Att["K Factor"];
                        }

                        else
                        {
                            kfactorCombo.SelectedIndex = -1;
                        }

                        if (finishCombo.Items.Contains(Att["Finish"]))
                        {
                            finishCombo.SelectedItem = Att["Finish"];
                        }

                        else
                        {
                            finishCombo.SelectedIndex = -1;
                        }

                        if (responseCombo.Items.Contains(Att["Response"]))
                        {
                            responseCombo.SelectedItem = Att["Response"];
                        }

                        else
                        {
                            responseCombo.SelectedIndex = -1;
                        }

                        makeCombo.Enabled = false;
                        sizeCombo.Enabled = false;
                        kfactorCombo.Enabled = false;
                        tempCombo.Enabled = false;
                        finishCombo.Enabled = false;
                        responseCombo.Enabled = false;

                        EditButton.Visible = true;
                    }

                    else
                    {
                        makeCombo.Enabled = true;
                        sizeCombo.Enabled = true;
                        kfactorCombo.Enabled = true;
                        tempCombo.Enabled = true;
                        finishCombo.Enabled = true;
                        responseCombo.Enabled = true;

                        EditButton.Visible =false;
                        // then we have a new block type
                        makeCombo.Text = "";
                        sizeCombo.SelectedIndex=-1;
                        kfactorCombo.SelectedIndex = -1;
                        tempCombo.Text = "";
                        finishCombo.SelectedIndex = -1;
                        responseCombo.SelectedIndex = -1;

                    }
                }


                catch (Exception err)
                {
                    // Same exact-message test as in valve_Load. Any other exception is swallowed
                    // and the fields keep their previous state.
                    if (err.Message == "Current Database dose not contain this block!")
                    {
                        //then we have new block

                        makeCombo.Enabled = true;
                        sizeCombo.Enabled = true;
                        kfactorCombo.Enabled = true;
                        tempCombo.Enabled = true;
                        finishCombo.Enabled = true;
                        responseCombo.Enabled = true;

                        EditButton.Visible = false;

                        makeCombo.Text = "";
                        sizeCombo.SelectedIndex = -1;
                        kfactorCombo.SelectedIndex = -1;
                        tempCombo.Text = "";
                        finishCombo.SelectedIndex = -1;
                        responseCombo.SelectedIndex = -1;
                    }


                }

            }

            else
            {
                PicBox.Visible = false;
            }
        }

        /// <summary>
        /// Selection handler for the remove-mode checked list. It only updates the thumbnail,
        /// because the spec controls are hidden in remove mode.
        /// </summary>
        private void checkedlstbox_valves_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckedListBox lstbox_valves = sender as CheckedListBox;

            if (lstbox_valves.SelectedIndex != -1)
            {



                PicBox.Visible = true;

                BlockThumbnail(lstbox_valves.SelectedItem.ToString());
            }

            else
            {
                PicBox.Visible = false;
            }
        }

        /// <summary>
        /// Asks BlockUtils for a preview image of the upper-cased block name from the heads side
        /// database. Any exception clears the picture instead of surfacing an error.
        /// </summary>
        private void BlockThumbnail(string selectedBlock)
        {

            string Blockname = selectedBlock.ToUpper();

            HeadsAddress address = new HeadsAddress();
            
            try
            {
                PicBox.Image = BlockUtils.GetBlockDefImage(Blockname, address);
                PicBox.Refresh();
            }

            catch (Exception)
            {
                PicBox.Image= null;
            }
            
        }

        /// <summary>
        /// Converts a WPF ImageSource to a GDI+ Image. The frame is encoded as BMP into a memory
        /// stream, which is rewound and decoded into a Bitmap. The cast throws InvalidCastException
        /// when the source is not a BitmapSource.
        /// </summary>
        Image ImageSourceToImage(System.Windows.Media.ImageSource source)
        {
            System.Windows.Media.Imaging.BitmapEncoder encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create((System.Windows.Media.Imaging.BitmapSource)source));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                ms.Position = 0;
                return  new Bitmap(ms);
            }
        }

        /// <summary>
        /// Checks the scale when the box loses focus. Text that parses as a double under the
        /// current culture is trimmed and saved to user settings, so the next load starts with it.
        /// Other text only triggers a message and stays in the box.
        /// </summary>
        private void txtBoxScale_Leave(object sender, EventArgs e)
        {
            string txt = txtBoxScale.Text;

            double tempResult=0;

            if (double.TryParse(txtBoxScale.Text, out tempResult) == false)
            {
                MessageBox.Show("Scale is not in a correct format");
            }

            else
            {
                Properties.Settings.Default.scaleSetting = txt.Trim();
                Properties.Settings.Default.Save();
            }
        }



        /// <summary>
        /// Escape closes the form without inserting. This works from any control because KeyPreview
        /// is set in the constructors.
        /// </summary>
        private void HeadsForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Adds a new head to the side database. The category comes from the visible list, or in
        /// the All view from a category dialog. The form is hidden while
        /// DatabaseUtils.AddBlockToSideDb runs, and the returned name is added to the matching
        /// lists. A search refresh then rebuilds the visible list.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            SelectCategory selectCategory = new SelectCategory(new SprinklerCategory());

            SprinklerCategoryName categoryName = SprinklerCategoryName.NoName;

            if (lstBoxAllCategories.Visible)
            {
                selectCategory.ShowDialog();

                // The dialog's text has its whitespace removed and is parsed as an enum name; for
                // example "Extended Coverage" becomes ExtendedCoverage. If the dialog closes
                // without a choice, SelectedItem is null and the category stays NoName.
                if (selectCategory.SelectedItem != null && Enum.TryParse(Regex.Replace(selectCategory.SelectedItem, @"\s+", ""), out categoryName) == false)
                {
                    MessageBox.Show("Please report this bug");
                }

                
            }

            else if (standardSprayListBox.Visible)
            {

                categoryName = SprinklerCategoryName.StandardSpray;                
            }

            else if (extendedCoverageListBox.Visible)
            {
                categoryName = SprinklerCategoryName.ExtendedCoverage;                
            }

            else if (residentialListBox.Visible)
            {
                categoryName = SprinklerCategoryName.Residential;                
            }

            else if (dryListBox.Visible)
            {
                categoryName = SprinklerCategoryName.Dry;
            }

            string newName = null;

            // With NoName the form is never hidden and the database is not touched.
            if (categoryName != SprinklerCategoryName.NoName) 
            {
                Hide();

                newName = DatabaseUtils.AddBlockToSideDb(categoryName, new HeadsAddress(), _namedDictionary, new Dictionary<string, string>());
            }

            // A null name from the database call means nothing was added, so the lists stay as
            // they are.
            if(newName!= null)
            {
                switch (categoryName)
                {
                    case SprinklerCategoryName.StandardSpray:
                        standardSprayListBox.Items.Add(newName);
                        break;

                    case SprinklerCategoryName.ExtendedCoverage:
                        extendedCoverageListBox.Items.Add(newName);
                        break;

                    case SprinklerCategoryName.Residential:
                        residentialListBox.Items.Add(newName);
                        break;

                    case SprinklerCategoryName.Dry:
                        dryListBox.Items.Add(newName);
                        break;
                }

                lstBoxAllCategories.Items.Add(newName);
                
            }

            // Show runs in every case, which restores the form after the Hide above.
            Show();

            search_TextChanged(this, EventArgs.Empty);


        }

        /// <summary>
        /// Enters remove mode. It snapshots the visible list's names, remembers that list, hides
        /// the insert, scale, spec and combined-list controls, and shows the checked list with the
        /// delete and cancel buttons. In a category view the category list stays visible under the
        /// checked list. search_TextChanged then filters that category's names but still fills the
        /// checked list, because its Visible test runs later.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            ListBox visibleListBox = new ListBox();
           
            if (lstBoxAllCategories.Visible)
            {
                visibleListBox = lstBoxAllCategories;               
            }

            else if (standardSprayListBox.Visible)
            {
                visibleListBox = standardSprayListBox;               
            }

            else if (extendedCoverageListBox.Visible)
            {
                visibleListBox = extendedCoverageListBox;
            }

            else if (residentialListBox.Visible)
            {
                visibleListBox = residentialListBox;
            }

            else if (dryListBox.Visible)
            {
                visibleListBox = dryListBox;
            }


            // The snapshot becomes what search filters while in remove mode.
            checkedBlkNames.Clear();
            foreach (var item in visibleListBox.Items)
            {
                
                checkedBlkNames.Add(item.ToString());
            }

            _lstbxToRemove = visibleListBox;

            buttInsert.Visible = false;
            lblScale.Visible = false;
            txtBoxScale.Visible = false;
            lstBoxAllCategories.Visible = false;
            removeButton.Visible = false;
            addButton.Visible = false;

            //attribute combo boxes
            makeLabel.Visible =false;
            sizeLabel.Visible = false;
            kfactorLabel.Visible = false;
            tempLabel.Visible = false;            
            finishLabel.Visible = false;
            responseLabel.Visible = false;
            makeCombo.Visible = false;
            sizeCombo.Visible = false;
            kfactorCombo.Visible =false;
            tempCombo.Visible = false;
            finishCombo.Visible = false;
            responseCombo.Visible = false;

            cancleRemoveButton.Visible = true;
            deleteButton.Visible = true;

            deleteButton.Location = buttInsert.Location;
            checkedlstbox_valves.Visible = true;

            EditButton.Visible = false;
            AttGroupBox.Visible = false;
            

            checkedlstbox_valves.Items.Clear();

            foreach (var item in visibleListBox.Items)
            {
                checkedlstbox_valves.Items.Add(item);
            }

            // The checked list takes the combined list's size plus 10 % height; for example 300 px
            // becomes 330 px.
            checkedlstbox_valves.Size = lstBoxAllCategories.Size;
            checkedlstbox_valves.Height += Convert.ToInt32(checkedlstbox_valves.Height * 0.1);

            // If the box held text, clearing it already raises search_TextChanged; the explicit
            // call covers a box that was already empty.
            searchCustomBorderTextBox.Text = "";
            search_TextChanged(this, EventArgs.Empty);

            // Keeps the previous selection when that name survived the refresh, otherwise leaves
            // nothing selected.
            if (checkedlstbox_valves.Items.Contains(visibleListBox.SelectedItem))
            {
                checkedlstbox_valves.SelectedItem = visibleListBox.SelectedItem;
            }

            else
            {
                checkedlstbox_valves.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Adds PicBox back to the preview group box; called after each deleted item.
        /// </summary>
        private void createPicBox()

        {
            var Pic = new PictureBox();
            Pic.Location = new Point(9, 19);
            Pic.Margin = new Padding(2);
            Pic.Name = "PicBox";
            Pic.Size = new Size(150, 90);
            Pic.SizeMode = PictureBoxSizeMode.Zoom;
            Pic.TabIndex = 2;
            Pic.TabStop = false;

            grBoxPreview.Controls.Add(this.PicBox);
        }

        /// <summary>
        /// Deletes the checked heads. It requires at least one checked item, restores the normal
        /// controls, then removes each name from its category list, the side database and the
        /// combined list, and finally clears the search to rebuild the view.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (checkedlstbox_valves.CheckedItems.Count == 0)
            {
                MessageBox.Show("Please select at least one option");
                return;
            }

            // The current preview image is released before the blocks it may show are removed.
            if (PicBox.Image != null)
            {
                PicBox.Image.Dispose();
            }

            buttInsert.Visible = true;
            lblScale.Visible = true;
            txtBoxScale.Visible = true;

            // Showing the list saved on entry makes the Visible tests below reflect the view the
            // user was in.
            _lstbxToRemove.Visible = true;

            removeButton.Visible = true;

            addButton.Visible = true;

            deleteButton.Visible = false;
            checkedlstbox_valves.Visible = false;
            cancleRemoveButton.Visible = false;

            //attribute combo boxes
            makeLabel.Visible = true;
            sizeLabel.Visible =true;
            kfactorLabel.Visible = true;
            tempLabel.Visible = true;
            finishLabel.Visible = true;
            responseLabel.Visible = true;
            makeCombo.Visible = true;
            sizeCombo.Visible = true;
            kfactorCombo.Visible = true;
            tempCombo.Visible = true;
            finishCombo.Visible = true;
            responseCombo.Visible = true;
            AttGroupBox.Visible = true;


          
            // Only the hidden checked list is read here, while the loop changes other lists. In
            // the All view, membership in the cached name lists picks the branch.
            foreach (var item in checkedlstbox_valves.CheckedItems)
            {
                if (standardSprayListBox.Visible || (lstBoxAllCategories.Visible && standardBlkNames.Contains(item.ToString())))
                {
                    standardSprayListBox.Items.Remove(item);
                    PicBox.Image = null;

                    DatabaseUtils.RemoveBlockFromSideDb(item.ToString(), new HeadsAddress(), SprinklerCategoryName.StandardSpray, _namedDictionary);

                    createPicBox();
                    PicBox.Refresh();

                }

                else if (extendedCoverageListBox.Visible || (lstBoxAllCategories.Visible && extendedBlkNames.Contains(item.ToString())))
                {
                    extendedCoverageListBox.Items.Remove(item);
                    PicBox.Image = null;

                    DatabaseUtils.RemoveBlockFromSideDb(item.ToString(), new HeadsAddress(), SprinklerCategoryName.ExtendedCoverage, _namedDictionary);
                    createPicBox();
                    PicBox.Refresh();
                }

                else if (residentialListBox.Visible || (lstBoxAllCategories.Visible && residentialBlkNames.Contains(item.ToString())))
                {
                    residentialListBox.Items.Remove(item);
                    PicBox.Image = null;

                    DatabaseUtils.RemoveBlockFromSideDb(item.ToString(), new HeadsAddress(), SprinklerCategoryName.Residential, _namedDictionary);

                    createPicBox();
                    PicBox.Refresh();
                }

                else if (dryListBox.Visible || (lstBoxAllCategories.Visible && dryBlkNames.Contains(item.ToString())))
                {
                    dryListBox.Items.Remove(item);
                    PicBox.Image = null;

                    DatabaseUtils.RemoveBlockFromSideDb(item.ToString(), new HeadsAddress(), SprinklerCategoryName.Dry, _namedDictionary);

                    createPicBox();
                    PicBox.Refresh();
                }

                // Selecting the first entry raises the selection handler. Remove then deletes the
                // name and does nothing when it is not in the list.
                lstBoxAllCategories.SelectedIndex = 0;
                lstBoxAllCategories.Items.Remove(item);

            }

            // Clearing the search and refreshing rebuilds the visible list from the side database,
            // now without the deleted names.
            searchCustomBorderTextBox.Text = "";
            search_TextChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Leaves remove mode without deleting. Check marks are discarded, the saved list and the
        /// insert, scale and spec controls are shown again, and the search is cleared and re-run.
        /// </summary>
        private void cancleRemoveButton_Click(object sender, EventArgs e)
        {
            checkedItems.Clear();

            buttInsert.Visible = true;
            lblScale.Visible = true;
            txtBoxScale.Visible = true;

            _lstbxToRemove.Visible = true;

            removeButton.Visible = true;

            addButton.Visible = true;

            //attribute combo boxes
            makeLabel.Visible = true;
            sizeLabel.Visible = true;
            kfactorLabel.Visible = true;
            tempLabel.Visible = true;
            finishLabel.Visible = true;
            responseLabel.Visible = true;
            makeCombo.Visible = true;
            sizeCombo.Visible = true;
            kfactorCombo.Visible = true;
            tempCombo.Visible = true;
            finishCombo.Visible = true;
            responseCombo.Visible = true;

            deleteButton.Visible = false;
            checkedlstbox_valves.Visible = false;
            cancleRemoveButton.Visible = false;
            searchCustomBorderTextBox.Text = "";
            AttGroupBox.Visible = true;

            search_TextChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ItemCheck fires before the state changes, so NewValue is the state being set. Checking
        /// adds the name; unchecking removes every copy, since re-filtering can add a name more
        /// than once.
        /// </summary>
        private void checkedlstbox_valves_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            string param = checkedlstbox_valves.Items[e.Index].ToString();

            if (e.NewValue == CheckState.Checked) //check the checkbox
            {
                checkedItems.Add(param);
            }


            else
            {
                while (checkedItems.Contains(param) == true)
                {
                    checkedItems.Remove(param);
                }
            }


        }

        /// <summary>
        /// Shared click handler for the five menu buttons. It picks the view by a substring of the
        /// button's Name: valve is Standard Spray, water is Extended Coverage, portable is
        /// Residential, plus all and dry. clear_panels hides every list first, remove mode is left,
        /// the chosen list is shown, and the current search is re-applied.
        /// </summary>
        private void menuButton_Click(object sender, EventArgs e)
        {
            Button b = sender as Button;

            clear_panels();

            b.BackColor = Color.SteelBlue;

            if (checkedlstbox_valves.Visible)
            {
                cancleRemoveButton_Click(this, EventArgs.Empty);
            }

            // Only allButton's name contains "all", so the order of these tests does not change
            // the result for the five buttons.
            if (b.Name.Contains("all"))
            {
                allPanel.BackColor = Color.Blue;
                lstBoxAllCategories.Visible = true;

                // Calling the selection handler directly refreshes the preview and spec for the
                // newly shown list's current selection, because only showing the list raises no
                // selection event.
                lstbox_valves_SelectedIndexChanged(lstBoxAllCategories, EventArgs.Empty);
            }

            else if (b.Name.Contains("valve"))
            {
                valvePanel.BackColor = Color.Blue;
                standardSprayListBox.Visible = true;

                lstbox_valves_SelectedIndexChanged(standardSprayListBox, EventArgs.Empty);
            }

            else if (b.Name.Contains("water"))
            {
                waterPanel.BackColor = Color.Blue;
                extendedCoverageListBox.Visible = true;

                lstbox_valves_SelectedIndexChanged(extendedCoverageListBox, EventArgs.Empty);
            }

            else if (b.Name.Contains("portable"))
            {
                portablePanel.BackColor = Color.Blue;
                residentialListBox.Visible = true;

                lstbox_valves_SelectedIndexChanged(residentialListBox, EventArgs.Empty);


            }

            else if (b.Name.Contains("dry"))
            {
                dryPanel.BackColor = Color.Blue;
                dryListBox.Visible = true;

                lstbox_valves_SelectedIndexChanged(dryListBox, EventArgs.Empty);
            }

            search_TextChanged(this, EventArgs.Empty);


        }

        /// <summary>
        /// Resets the highlight on every menu button and side marker and hides all five lists;
        /// menuButton_Click then shows one.
        /// </summary>
        private void clear_panels()
        {
            allPanel.BackColor = Color.Transparent;
            valvePanel.BackColor = Color.Transparent;
            waterPanel.BackColor = Color.Transparent;
            portablePanel.BackColor = Color.Transparent;
            dryPanel.BackColor = Color.Transparent;

            allButton.BackColor = Color.Transparent;
            valveButton.BackColor = Color.Transparent;
            waterButton.BackColor = Color.Transparent;
            portableButton.BackColor = Color.Transparent;
            dryButton.BackColor = Color.Transparent;

            lstBoxAllCategories.Visible= false;
            standardSprayListBox.Visible = false;
            extendedCoverageListBox.Visible = false;
            residentialListBox.Visible = false;
            dryListBox.Visible = false;
        }

        /// <summary>
        /// InitializeComponent wires this empty handler; filtering is done by search_TextChanged,
        /// attached in valve_Load.
        /// </summary>
        private void searchCustomBorderTextBox_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Builds the six spec entries from the controls, using the same keys as the attribute
        /// dictionaries. Make and temperature come from free text, and an unselected picker gives
        /// "".
        /// </summary>
        private Dictionary<string, string> GetSpecValuesFromForm()
        {
            Dictionary<string, string> newValue = new Dictionary<string, string>
            {
                {"Make", makeCombo.Text.ToString()},
                {"Temperature", tempCombo.Text.ToString()},
                {"Size", sizeCombo.SelectedItem!=null? sizeCombo.SelectedItem.ToString():"" },
                {"K Factor",kfactorCombo.SelectedItem!=null? kfactorCombo.SelectedItem.ToString():"" },
                {"Finish", finishCombo.SelectedItem!=null? finishCombo.SelectedItem.ToString():""},
                {"Response", responseCombo.SelectedItem!=null? responseCombo.SelectedItem.ToString():""}
            };

            return newValue;

        }

        /// <summary>
        /// Asks for confirmation, and the fields are enabled only when OK is chosen. It then swaps
        /// Edit for Apply and Cancel and snapshots the current values so Cancel can restore them.
        /// </summary>
        private void Edit_Click(object sender, EventArgs e)
        {
            //EditButton
            if (MessageBox.Show("Changing this data causes takes effect for all previous blocks with the same name!", "WARNING",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                makeCombo.Enabled = true;
                sizeCombo.Enabled = true;
                kfactorCombo.Enabled = true;
                tempCombo.Enabled = true;
                finishCombo.Enabled = true;
                responseCombo.Enabled = true;
            }

            EditButton.Visible = false;
            applyButton.Visible = true;
            CancelButton.Visible = true;

            _sprinklerSpec = GetSpecValuesFromForm();

        }

        /// <summary>
        /// Locks the spec fields and restores the snapshot taken by Edit. Values the pickers do not
        /// list leave them unselected. The selection handler also calls this when the user switches
        /// heads during an edit.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            makeCombo.Enabled = false;
            sizeCombo.Enabled = false;
            kfactorCombo.Enabled = false;
            tempCombo.Enabled = false;
            finishCombo.Enabled = false;
            responseCombo.Enabled = false;

            // The snapshot is empty before the first Edit, so the fields then keep whatever they
            // show.
            if (_sprinklerSpec.Count != 0)
            {
                makeCombo.Text = _sprinklerSpec["Make"];
                tempCombo.Text = _sprinklerSpec["Temperature"];

                if (sizeCombo.Items.Contains(_sprinklerSpec["Size"]))
                {
                    sizeCombo.SelectedItem = _sprinklerSpec["Size"];
                }

                else
                {
                    sizeCombo.SelectedIndex = -1;
                }

                if (kfactorCombo.Items.Contains(_sprinklerSpec["K Factor"]))
                {
                    kfactorCombo.SelectedItem = _sprinklerSpec["K Factor"];
                }

                else
                {
                    kfactorCombo.SelectedIndex = -1;
                }

                if (finishCombo.Items.Contains(_sprinklerSpec["Finish"]))
                {
                    finishCombo.SelectedItem = _sprinklerSpec["Finish"];
                }

                else
                {
                    finishCombo.SelectedIndex = -1;
                }

                if (responseCombo.Items.Contains(_sprinklerSpec["Response"]))
                {
                    responseCombo.SelectedItem = _sprinklerSpec["Response"];
                }

                else
                {
                    responseCombo.SelectedIndex = -1;
                }
            }

            EditButton.Visible = true;
            applyButton.Visible = false;
            CancelButton.Visible = false;
        }

        /// <summary>
        /// Writes the edited spec for the selected block through
        /// AttributeUtils.UpdatePreviousAttributes, then locks the fields again. The block name
        /// comes from whichever list is visible and stays empty when none is.
        /// </summary>
        private void applyButton_Click(object sender, EventArgs e)
        {
            string blkName = string.Empty;

            if (lstBoxAllCategories.Visible)
            {
                blkName = lstBoxAllCategories.SelectedItem.ToString();
            }

            if (standardSprayListBox.Visible)
            {
                blkName = standardSprayListBox.SelectedItem.ToString();
            }

            else if (extendedCoverageListBox.Visible)
            {
                blkName = extendedCoverageListBox.SelectedItem.ToString();
            }

            else if (residentialListBox.Visible)
            {
                blkName = residentialListBox.SelectedItem.ToString();
            }

            else if (dryListBox.Visible)
            {
                blkName = dryListBox.SelectedItem.ToString();
            }

            Dictionary < string, string > newValue = GetSpecValuesFromForm();
            
            AttributeUtils.UpdatePreviousAttributes(blkName, newValue);

            makeCombo.Enabled = false;
            sizeCombo.Enabled = false;
            kfactorCombo.Enabled = false;
            tempCombo.Enabled = false;
            finishCombo.Enabled = false;
            responseCombo.Enabled = false;

            EditButton.Visible = true;
            applyButton.Visible = false;
            CancelButton.Visible = false;

        }

        /// <summary>
        /// Disposes the designer component container, then the form's controls through the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the designer controls and sets their first positions, most of which valve_Load
        /// replaces. It wires the combined list's selection, the button clicks, the checked list's
        /// ItemCheck, the scale box's Leave, the form's Load and KeyDown events. The four category
        /// list boxes are not created here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SprinklerHeadsForm));
            this.PicBox = new PictureBox();
            this.buttInsert = new Button();
            this.lstBoxAllCategories = new ListBox();
            this.lblScale = new Label();
            this.grBoxPreview = new GroupBox();
            this.searchLabel = new Label();
            this.addButton = new Button();
            this.removeButton = new Button();
            this.checkedlstbox_valves = new CheckedListBox();
            this.deleteButton = new Button();
            this.cancleRemoveButton = new Button();
            this.menuPanel = new Panel();
            this.dryPanel = new Panel();
            this.dryButton = new Button();
            this.portablePanel = new Panel();
            this.portableButton = new Button();
            this.waterPanel = new Panel();
            this.valvePanel = new Panel();
            this.allPanel = new Panel();
            this.waterButton = new Button();
            this.valveButton = new Button();
            this.allButton = new Button();
            this.sizeCombo = new ComboBox();
            this.kfactorCombo = new ComboBox();
            this.makeLabel = new Label();
            this.sizeLabel = new Label();
            this.kfactorLabel = new Label();
            this.tempLabel = new Label();
            this.responseLabel = new Label();
            this.finishLabel = new Label();
            this.finishCombo = new ComboBox();
            this.responseCombo = new ComboBox();
            this.makeCombo = new TextBox();
            this.tempCombo = new TextBox();
            this.CancelButton = new Button();
            this.EditButton = new Button();
            this.AttGroupBox = new GroupBox();
            this.applyButton = new Button();
            this.searchCustomBorderTextBox = new CustomBorderTextBox();
            this.txtBoxScale = new CustomBorderTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.PicBox)).BeginInit();
            this.grBoxPreview.SuspendLayout();
            this.menuPanel.SuspendLayout();
            this.AttGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // PicBox
            // 
            this.PicBox.Location = new Point(19, 23);
            this.PicBox.Margin = new Padding(2);
            this.PicBox.Name = "PicBox";
            this.PicBox.Size = new Size(188, 105);
            this.PicBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.PicBox.TabIndex = 2;
            this.PicBox.TabStop = false;
            // 
            // buttInsert
            // 
            this.buttInsert.BackColor = Color.SteelBlue;
            this.buttInsert.FlatAppearance.BorderColor = Color.Gray;
            this.buttInsert.FlatAppearance.MouseDownBackColor = Color.Blue;
            this.buttInsert.FlatStyle = FlatStyle.Flat;
            this.buttInsert.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.buttInsert.ForeColor = Color.White;
            this.buttInsert.Location = new Point(490, 155);
            this.buttInsert.Margin = new Padding(2);
            this.buttInsert.Name = "buttInsert";
            this.buttInsert.Size = new Size(172, 43);
            this.buttInsert.TabIndex = 4;
            this.buttInsert.Text = "Insert";
            this.buttInsert.UseVisualStyleBackColor = false;
            this.buttInsert.Click += new System.EventHandler(this.buttInsert_Click);
            // 
            // lstBoxAllCategories
            // 
            this.lstBoxAllCategories.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lstBoxAllCategories.FormattingEnabled = true;
            this.lstBoxAllCategories.ItemHeight = 14;
            this.lstBoxAllCategories.Location = new Point(180, 38);
            this.lstBoxAllCategories.Margin = new Padding(2);
            this.lstBoxAllCategories.Name = "lstBoxAllCategories";
            this.lstBoxAllCategories.Size = new Size(231, 340);
            this.lstBoxAllCategories.TabIndex = 1;
            this.lstBoxAllCategories.SelectedIndexChanged += new System.EventHandler(this.lstbox_valves_SelectedIndexChanged);
            // 
            // lblScale
            // 
            this.lblScale.AutoSize = true;
            this.lblScale.BackColor = Color.Transparent;
            this.lblScale.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblScale.ForeColor = Color.FromArgb(21, 87, 138);
            this.lblScale.Location = new Point(487, 207);
            this.lblScale.Name = "lblScale";
            this.lblScale.Size = new Size(44, 16);
            this.lblScale.TabIndex = 6;
            this.lblScale.Text = "Scale:";
            // 
            // grBoxPreview
            // 
            this.grBoxPreview.Controls.Add(this.PicBox);
            this.grBoxPreview.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.grBoxPreview.ForeColor = Color.Black;
            this.grBoxPreview.Location = new Point(492, 11);
            this.grBoxPreview.Name = "grBoxPreview";
            this.grBoxPreview.Size = new Size(227, 139);
            this.grBoxPreview.TabIndex = 8;
            this.grBoxPreview.TabStop = false;
            this.grBoxPreview.Text = "Preview";
            // 
            // searchLabel
            // 
            this.searchLabel.AutoSize = true;
            this.searchLabel.BackColor = Color.Transparent;
            this.searchLabel.Font = new Font("Arial", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.searchLabel.ForeColor = Color.FromArgb(21, 87, 138);
            this.searchLabel.Location = new Point(12, 28);
            this.searchLabel.Name = "searchLabel";
            this.searchLabel.Size = new Size(102, 16);
            this.searchLabel.TabIndex = 10;
            this.searchLabel.Text = "Search Items ";
            // 
            // addButton
            // 
            this.addButton.AutoSize = true;
            this.addButton.BackColor = SystemColors.ActiveCaption;
            this.addButton.FlatStyle = FlatStyle.Flat;
            this.addButton.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.addButton.ForeColor = Color.White;
            this.addButton.Location = new Point(323, 396);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(102, 26);
            this.addButton.TabIndex = 5;
            this.addButton.Text = "Add To Database";
            this.addButton.UseVisualStyleBackColor = false;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.AutoSize = true;
            this.removeButton.BackColor = SystemColors.ActiveCaption;
            this.removeButton.FlatStyle = FlatStyle.Flat;
            this.removeButton.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.removeButton.ForeColor = Color.White;
            this.removeButton.Location = new Point(185, 396);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new Size(134, 26);
            this.removeButton.TabIndex = 6;
            this.removeButton.Text = "Remove From Database";
            this.removeButton.UseVisualStyleBackColor = false;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // checkedlstbox_valves
            // 
            this.checkedlstbox_valves.CheckOnClick = true;
            this.checkedlstbox_valves.Font = new Font("Calibri", 12.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.checkedlstbox_valves.FormattingEnabled = true;
            this.checkedlstbox_valves.Location = new Point(74, 428);
            this.checkedlstbox_valves.Name = "checkedlstbox_valves";
            this.checkedlstbox_valves.Size = new Size(120, 73);
            this.checkedlstbox_valves.TabIndex = 11;
            this.checkedlstbox_valves.ItemCheck += new ItemCheckEventHandler(this.checkedlstbox_valves_ItemCheck);
            // 
            // deleteButton
            // 
            this.deleteButton.BackColor = Color.Red;
            this.deleteButton.FlatAppearance.BorderColor = Color.Gray;
            this.deleteButton.FlatAppearance.MouseDownBackColor = Color.Blue;
            this.deleteButton.FlatStyle = FlatStyle.Flat;
            this.deleteButton.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.deleteButton.ForeColor = Color.White;
            this.deleteButton.Location = new Point(214, 464);
            this.deleteButton.Margin = new Padding(2);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new Size(172, 43);
            this.deleteButton.TabIndex = 12;
            this.deleteButton.Text = "Remove Selected Items";
            this.deleteButton.UseVisualStyleBackColor = false;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // cancleRemoveButton
            // 
            this.cancleRemoveButton.AutoSize = true;
            this.cancleRemoveButton.BackColor = SystemColors.ActiveCaption;
            this.cancleRemoveButton.FlatStyle = FlatStyle.Flat;
            this.cancleRemoveButton.ForeColor = Color.White;
            this.cancleRemoveButton.Location = new Point(214, 428);
            this.cancleRemoveButton.Name = "cancleRemoveButton";
            this.cancleRemoveButton.Size = new Size(67, 25);
            this.cancleRemoveButton.TabIndex = 13;
            this.cancleRemoveButton.Text = "Cancle";
            this.cancleRemoveButton.UseVisualStyleBackColor = false;
            this.cancleRemoveButton.Click += new System.EventHandler(this.cancleRemoveButton_Click);
            // 
            // menuPanel
            // 
            this.menuPanel.BackColor = Color.FromArgb(21, 87, 138);
            this.menuPanel.Controls.Add(this.dryPanel);
            this.menuPanel.Controls.Add(this.dryButton);
            this.menuPanel.Controls.Add(this.portablePanel);
            this.menuPanel.Controls.Add(this.portableButton);
            this.menuPanel.Controls.Add(this.waterPanel);
            this.menuPanel.Controls.Add(this.valvePanel);
            this.menuPanel.Controls.Add(this.allPanel);
            this.menuPanel.Controls.Add(this.waterButton);
            this.menuPanel.Controls.Add(this.valveButton);
            this.menuPanel.Controls.Add(this.allButton);
            this.menuPanel.Location = new Point(0, 0);
            this.menuPanel.Name = "menuPanel";
            this.menuPanel.Size = new Size(164, 422);
            this.menuPanel.TabIndex = 14;
            // 
            // dryPanel
            // 
            this.dryPanel.BackColor = Color.Transparent;
            this.dryPanel.Location = new Point(0, 146);
            this.dryPanel.Name = "dryPanel";
            this.dryPanel.Size = new Size(5, 27);
            this.dryPanel.TabIndex = 11;
            // 
            // dryButton
            // 
            this.dryButton.FlatAppearance.BorderSize = 0;
            this.dryButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(13, 116, 194);
            this.dryButton.FlatStyle = FlatStyle.Flat;
            this.dryButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.dryButton.ForeColor = Color.White;
            this.dryButton.Location = new Point(5, 146);
            this.dryButton.Name = "dryButton";
            this.dryButton.Size = new Size(161, 27);
            this.dryButton.TabIndex = 10;
            this.dryButton.Text = "Dry";
            this.dryButton.TextAlign = ContentAlignment.MiddleLeft;
            this.dryButton.UseVisualStyleBackColor = true;
            this.dryButton.Click += new System.EventHandler(this.menuButton_Click);
            // 
            // portablePanel
            // 
            this.portablePanel.BackColor = Color.Transparent;
            this.portablePanel.Location = new Point(0, 119);
            this.portablePanel.Name = "portablePanel";
            this.portablePanel.Size = new Size(5, 27);
            this.portablePanel.TabIndex = 9;
            // 
            // portableButton
            // 
            this.portableButton.FlatAppearance.BorderSize = 0;
            this.portableButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(13, 116, 194);
            this.portableButton.FlatStyle = FlatStyle.Flat;
            this.portableButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.portableButton.ForeColor = Color.White;
            this.portableButton.Location = new Point(5, 119);
            this.portableButton.Name = "portableButton";
            this.portableButton.Size = new Size(161, 27);
            this.portableButton.TabIndex = 3;
            this.portableButton.Text = "Residential";
            this.portableButton.TextAlign = ContentAlignment.MiddleLeft;
            this.portableButton.UseVisualStyleBackColor = true;
            this.portableButton.Click += new System.EventHandler(this.menuButton_Click);
            // 
            // waterPanel
            // 
            this.waterPanel.BackColor = Color.Transparent;
            this.waterPanel.Location = new Point(0, 92);
            this.waterPanel.Name = "waterPanel";
            this.waterPanel.Size = new Size(5, 27);
            this.waterPanel.TabIndex = 8;
            // 
            // valvePanel
            // 
            this.valvePanel.BackColor = Color.Transparent;
            this.valvePanel.Location = new Point(0, 65);
            this.valvePanel.Name = "valvePanel";
            this.valvePanel.Size = new Size(5, 27);
            this.valvePanel.TabIndex = 7;
            // 
            // allPanel
            // 
            this.allPanel.BackColor = Color.Blue;
            this.allPanel.Location = new Point(0, 38);
            this.allPanel.Name = "allPanel";
            this.allPanel.Size = new Size(5, 27);
            this.allPanel.TabIndex = 6;
            // 
            // waterButton
            // 
            this.waterButton.FlatAppearance.BorderSize = 0;
            this.waterButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(13, 116, 194);
            this.waterButton.FlatStyle = FlatStyle.Flat;
            this.waterButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.waterButton.ForeColor = Color.White;
            this.waterButton.Location = new Point(5, 92);
            this.waterButton.Name = "waterButton";
            this.waterButton.Size = new Size(161, 27);
            this.waterButton.TabIndex = 2;
            this.waterButton.Text = "Extended Coverage";
            this.waterButton.TextAlign = ContentAlignment.MiddleLeft;
            this.waterButton.UseVisualStyleBackColor = true;
            this.waterButton.Click += new System.EventHandler(this.menuButton_Click);
            // 
            // valveButton
            // 
            this.valveButton.FlatAppearance.BorderSize = 0;
            this.valveButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(13, 116, 194);
            this.valveButton.FlatStyle = FlatStyle.Flat;
            this.valveButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.valveButton.ForeColor = Color.White;
            this.valveButton.Location = new Point(5, 65);
            this.valveButton.Name = "valveButton";
            this.valveButton.Size = new Size(161, 27);
            this.valveButton.TabIndex = 1;
            this.valveButton.Text = "Standard Spary";
            this.valveButton.TextAlign = ContentAlignment.MiddleLeft;
            this.valveButton.UseVisualStyleBackColor = true;
            this.valveButton.Click += new System.EventHandler(this.menuButton_Click);
            // 
            // allButton
            // 
            this.allButton.BackColor = Color.SteelBlue;
            this.allButton.FlatAppearance.BorderSize = 0;
            this.allButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(13, 116, 194);
            this.allButton.FlatStyle = FlatStyle.Flat;
            this.allButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.allButton.ForeColor = Color.White;
            this.allButton.Location = new Point(5, 38);
            this.allButton.Name = "allButton";
            this.allButton.Size = new Size(161, 27);
            this.allButton.TabIndex = 0;
            this.allButton.Text = "All Blocks";
            this.allButton.TextAlign = ContentAlignment.MiddleLeft;
            this.allButton.UseVisualStyleBackColor = false;
            this.allButton.Click += new System.EventHandler(this.menuButton_Click);
            // 
            // sizeCombo
            // 
            this.sizeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.sizeCombo.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.sizeCombo.FormattingEnabled = true;
            this.sizeCombo.Location = new Point(97, 80);
            this.sizeCombo.Name = "sizeCombo";
            this.sizeCombo.Size = new Size(116, 23);
            this.sizeCombo.TabIndex = 17;
            // 
            // kfactorCombo
            // 
            this.kfactorCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.kfactorCombo.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.kfactorCombo.FormattingEnabled = true;
            this.kfactorCombo.Location = new Point(97, 108);
            this.kfactorCombo.Name = "kfactorCombo";
            this.kfactorCombo.Size = new Size(116, 23);
            this.kfactorCombo.TabIndex = 18;
            // 
            // makeLabel
            // 
            this.makeLabel.AutoSize = true;
            this.makeLabel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.makeLabel.Location = new Point(13, 28);
            this.makeLabel.Name = "makeLabel";
            this.makeLabel.Size = new Size(32, 14);
            this.makeLabel.TabIndex = 20;
            this.makeLabel.Text = "Make";
            // 
            // sizeLabel
            // 
            this.sizeLabel.AutoSize = true;
            this.sizeLabel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.sizeLabel.Location = new Point(13, 82);
            this.sizeLabel.Name = "sizeLabel";
            this.sizeLabel.Size = new Size(28, 14);
            this.sizeLabel.TabIndex = 22;
            this.sizeLabel.Text = "Size";
            // 
            // kfactorLabel
            // 
            this.kfactorLabel.AutoSize = true;
            this.kfactorLabel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.kfactorLabel.Location = new Point(13, 109);
            this.kfactorLabel.Name = "kfactorLabel";
            this.kfactorLabel.Size = new Size(49, 14);
            this.kfactorLabel.TabIndex = 23;
            this.kfactorLabel.Text = "K-Factor";
            // 
            // tempLabel
            // 
            this.tempLabel.AutoSize = true;
            this.tempLabel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tempLabel.Location = new Point(13, 55);
            this.tempLabel.Name = "tempLabel";
            this.tempLabel.Size = new Size(67, 14);
            this.tempLabel.TabIndex = 24;
            this.tempLabel.Text = "Temperature";
            // 
            // responseLabel
            // 
            this.responseLabel.AutoSize = true;
            this.responseLabel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.responseLabel.Location = new Point(13, 163);
            this.responseLabel.Name = "responseLabel";
            this.responseLabel.Size = new Size(56, 14);
            this.responseLabel.TabIndex = 28;
            this.responseLabel.Text = "Response";
            // 
            // finishLabel
            // 
            this.finishLabel.AutoSize = true;
            this.finishLabel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.finishLabel.Location = new Point(13, 136);
            this.finishLabel.Name = "finishLabel";
            this.finishLabel.Size = new Size(35, 14);
            this.finishLabel.TabIndex = 27;
            this.finishLabel.Text = "Finish";
            // 
            // finishCombo
            // 
            this.finishCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.finishCombo.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.finishCombo.FormattingEnabled = true;
            this.finishCombo.Location = new Point(97, 136);
            this.finishCombo.Name = "finishCombo";
            this.finishCombo.Size = new Size(116, 23);
            this.finishCombo.TabIndex = 26;
            // 
            // responseCombo
            // 
            this.responseCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.responseCombo.DropDownWidth = 155;
            this.responseCombo.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.responseCombo.FormattingEnabled = true;
            this.responseCombo.Location = new Point(97, 164);
            this.responseCombo.Name = "responseCombo";
            this.responseCombo.Size = new Size(116, 23);
            this.responseCombo.TabIndex = 25;
            // 
            // makeCombo
            // 
            this.makeCombo.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.makeCombo.Location = new Point(97, 28);
            this.makeCombo.Name = "makeCombo";
            this.makeCombo.Size = new Size(116, 22);
            this.makeCombo.TabIndex = 29;
            // 
            // tempCombo
            // 
            this.tempCombo.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tempCombo.Location = new Point(97, 54);
            this.tempCombo.Name = "tempCombo";
            this.tempCombo.Size = new Size(116, 22);
            this.tempCombo.TabIndex = 30;
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.BackColor = Color.SteelBlue;
            this.CancelButton.FlatStyle = FlatStyle.Flat;
            this.CancelButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.CancelButton.ForeColor = Color.White;
            this.CancelButton.Location = new Point(136, 197);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new Size(85, 27);
            this.CancelButton.TabIndex = 32;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = false;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // EditButton
            // 
            this.EditButton.AutoSize = true;
            this.EditButton.BackColor = Color.SteelBlue;
            this.EditButton.FlatStyle = FlatStyle.Flat;
            this.EditButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.EditButton.ForeColor = Color.White;
            this.EditButton.Location = new Point(16, 197);
            this.EditButton.Name = "EditButton";
            this.EditButton.Size = new Size(106, 27);
            this.EditButton.TabIndex = 33;
            this.EditButton.Text = "Edit Spec";
            this.EditButton.UseVisualStyleBackColor = false;
            this.EditButton.Visible = false;
            this.EditButton.Click += new System.EventHandler(this.Edit_Click);
            // 
            // AttGroupBox
            // 
            this.AttGroupBox.Controls.Add(this.applyButton);
            this.AttGroupBox.Controls.Add(this.EditButton);
            this.AttGroupBox.Controls.Add(this.CancelButton);
            this.AttGroupBox.Controls.Add(this.tempCombo);
            this.AttGroupBox.Controls.Add(this.makeCombo);
            this.AttGroupBox.Controls.Add(this.responseLabel);
            this.AttGroupBox.Controls.Add(this.finishLabel);
            this.AttGroupBox.Controls.Add(this.finishCombo);
            this.AttGroupBox.Controls.Add(this.responseCombo);
            this.AttGroupBox.Controls.Add(this.tempLabel);
            this.AttGroupBox.Controls.Add(this.kfactorLabel);
            this.AttGroupBox.Controls.Add(this.sizeLabel);
            this.AttGroupBox.Controls.Add(this.makeLabel);
            this.AttGroupBox.Controls.Add(this.kfactorCombo);
            this.AttGroupBox.Controls.Add(this.sizeCombo);
            this.AttGroupBox.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.AttGroupBox.ForeColor = Color.FromArgb(21, 87, 138);
            this.AttGroupBox.Location = new Point(476, 231);
            this.AttGroupBox.Name = "AttGroupBox";
            this.AttGroupBox.Size = new Size(227, 237);
            this.AttGroupBox.TabIndex = 34;
            this.AttGroupBox.TabStop = false;
            this.AttGroupBox.Text = "Spec:";
            // 
            // applyButton
            // 
            this.applyButton.AutoSize = true;
            this.applyButton.BackColor = Color.SteelBlue;
            this.applyButton.FlatStyle = FlatStyle.Flat;
            this.applyButton.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.applyButton.ForeColor = Color.White;
            this.applyButton.Location = new Point(136, 204);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new Size(85, 27);
            this.applyButton.TabIndex = 34;
            this.applyButton.Text = "Apply";
            this.applyButton.UseVisualStyleBackColor = false;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // searchCustomBorderTextBox
            // 
            this.searchCustomBorderTextBox.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.searchCustomBorderTextBox.Location = new Point(285, 7);
            this.searchCustomBorderTextBox.Name = "searchCustomBorderTextBox";
            this.searchCustomBorderTextBox.Size = new Size(126, 21);
            this.searchCustomBorderTextBox.TabIndex = 2;
            this.searchCustomBorderTextBox.TextChanged += new System.EventHandler(this.searchCustomBorderTextBox_TextChanged);
            // 
            // txtBoxScale
            // 
            this.txtBoxScale.Location = new Point(553, 206);
            this.txtBoxScale.Name = "txtBoxScale";
            this.txtBoxScale.Size = new Size(40, 20);
            this.txtBoxScale.TabIndex = 3;
            this.txtBoxScale.TextAlign = HorizontalAlignment.Center;
            this.txtBoxScale.Leave += new System.EventHandler(this.txtBoxScale_Leave);
            // 
            // SprinklerHeadsForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(858, 550);
            this.Controls.Add(this.AttGroupBox);
            this.Controls.Add(this.menuPanel);
            this.Controls.Add(this.cancleRemoveButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.checkedlstbox_valves);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.searchLabel);
            this.Controls.Add(this.searchCustomBorderTextBox);
            this.Controls.Add(this.grBoxPreview);
            this.Controls.Add(this.lstBoxAllCategories);
            this.Controls.Add(this.buttInsert);
            this.Controls.Add(this.txtBoxScale);
            this.Controls.Add(this.lblScale);
            this.ForeColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(2);
            this.MaximizeBox = false;
            this.Name = "SprinklerHeadsForm";
            this.Text = "Insert Sprinkler";
            this.Load += new System.EventHandler(this.valve_Load);
            this.KeyDown += new KeyEventHandler(this.HeadsForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.PicBox)).EndInit();
            this.grBoxPreview.ResumeLayout(false);
            this.menuPanel.ResumeLayout(false);
            this.AttGroupBox.ResumeLayout(false);
            this.AttGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
