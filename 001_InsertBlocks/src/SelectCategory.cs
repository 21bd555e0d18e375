using NSVLIBConstants;
using System.Windows.Forms;

namespace InsertBlocks
{
    /// <summary>Asks for the category of a new head. SelectedItem is the chosen name, null when closed without OK.</summary>
    public class SelectCategory : Form
    {
        public string SelectedItem;

        public SelectCategory(SprinklerCategory category)
        {
            Text = "Select Category";
            var categoryListBox = new ListBox { Name = "categoryListBox", Dock = DockStyle.Fill };
            categoryListBox.Items.AddRange(category.Names.ToArray());
            var okButton = new Button { Name = "okButton", Text = "OK", Dock = DockStyle.Bottom };
            okButton.Click += (s, e) => { SelectedItem = (string)categoryListBox.SelectedItem; Close(); };
            Controls.Add(categoryListBox);
            Controls.Add(okButton);
        }
    }
}
