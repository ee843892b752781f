// Stand-in for the control library's tree menu combo: an editor whose drop-down is a menu of links grouped in submenus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace PTAControls
{
    public delegate void TreeMenuSelectionChangedEventHandler(object sender, object link);

    /// <summary>Shows the selected link; its button opens a menu of the links (grouped by ISpreadMenuLink.Group) and a
    /// pick selects the link and raises SelectionChanged.</summary>
    public class TreeMenuComboControl : PopupBaseEdit
    {
        private readonly List<ISpreadMenuLink> _links = new List<ISpreadMenuLink>();
        private string _defaultLinkName;

        public event TreeMenuSelectionChangedEventHandler SelectionChanged;

        /// <summary>Menu images, by the links' spread names.</summary>
        public ImageCollection Images { get; set; }

        /// <summary>The selected link (an ISpreadMenuLink), null before the menu is made.</summary>
        public object SelectedItem
        {
            get { return EditValue as ISpreadMenuLink; }
        }

        public IList<ISpreadMenuLink> Links
        {
            get { return _links.AsReadOnly(); }
        }

        /// <summary>Makes the menu from the links; keeps the selected link when it is still there, else selects the
        /// default one (SetDefaultSpreadType) or the first.</summary>
        public void CreateMenu(IEnumerable<ISpreadMenuLink> links)
        {
            var current = SelectedItem as ISpreadMenuLink;
            _links.Clear();
            _links.AddRange(links);
            EditValue = Find(current == null ? _defaultLinkName : current.LinkName) ?? Find(_defaultLinkName) ?? _links.FirstOrDefault();
        }

        /// <summary>Selects the link with this link name (or spread name); raises SelectionChanged when that changes the
        /// selection. Kept for CreateMenu when there is no menu yet.</summary>
        public void SetDefaultSpreadType(string linkName)
        {
            _defaultLinkName = linkName;
            var link = Find(linkName);
            if (link != null)
            {
                Select(link);
            }
        }

        private ISpreadMenuLink Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return _links.FirstOrDefault(l => string.Equals(l.LinkName, name, StringComparison.OrdinalIgnoreCase))
                ?? _links.FirstOrDefault(l => string.Equals(l.SpreadName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Selects a link as if the user picked it.</summary>
        public void Select(ISpreadMenuLink link)
        {
            if (ReferenceEquals(link, SelectedItem))
            {
                return;
            }
            EditValue = link;
            SelectionChanged?.Invoke(this, link);
        }

        public override void ShowPopup()
        {
            if (_links.Count == 0)
            {
                return;
            }
            var menu = new ContextMenuStrip { Font = Font };
            var submenus = new Dictionary<string, ToolStripMenuItem>();
            foreach (var link in _links)
            {
                var item = new ToolStripMenuItem(link.Caption) { Tag = link, Checked = ReferenceEquals(link, SelectedItem) };
                if (Images != null)
                {
                    item.Image = Images.Images[link.SpreadName];
                }
                item.Click += (s, e) => Select(link);
                if (string.IsNullOrEmpty(link.Group))
                {
                    menu.Items.Add(item);
                    continue;
                }
                ToolStripMenuItem sub;
                if (!submenus.TryGetValue(link.Group, out sub))
                {
                    sub = new ToolStripMenuItem(link.Group);
                    submenus[link.Group] = sub;
                    menu.Items.Add(sub);
                }
                sub.Checked |= item.Checked;
                sub.DropDownItems.Add(item);
            }
            ShowDropDown(menu);
        }
    }
}
