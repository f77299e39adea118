/*
 * Puts data into a PropertyGrid that fills a small tool window. When data can be enumerated and is
 * not a string, a list box above the grid holds its items, and picking one shows that item in the
 * grid.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Signals_Basic.Forms
{
    /// <summary>
    /// Shows an object's properties under a title; for a list of objects, a list to pick one from.
    /// </summary>
    public class DebugViewer : Form
    {
        public DebugViewer(object data, string title)
        {
            Text = title;
            ClientSize = new Size(300, 480);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;

            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.ToolbarVisible = false;
            Controls.Add(grid);

            IEnumerable list = data as IEnumerable;
            // A string is IEnumerable too, so it is excluded here to show it as one value rather
            // than as a list of its characters.
            if (list == null || data is string)
            {
                grid.SelectedObject = data;
                return;
            }
            ListBox items = new ListBox();
            items.Dock = DockStyle.Top;
            items.Height = 160;
            foreach (object item in list)
                items.Items.Add(item);
            items.SelectedIndexChanged += delegate { grid.SelectedObject = items.SelectedItem; };
            // The grid was added before the list, so its Fill takes only the space left below the
            // list docked at the top.
            Controls.Add(items);
            // Picking the first item fills the grid at once. An empty enumeration leaves both the
            // list and the grid blank.
            if (items.Items.Count > 0)
                items.SelectedIndex = 0;
        }
    }
}
