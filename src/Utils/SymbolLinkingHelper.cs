/*
 * Adds a symbol-link button to the analyzer form's control bar and keeps the form's symbol in step
 * with other windows in the same link group. SetGroups parses the group definitions, appends a
 * NotLinked entry, builds the button's context menu, and restores the last saved group from an XML
 * file in the program path. Symbol changes from the form are posted as a native window message
 * carrying the group name and symbol. Incoming changes reach the form through BeginInvoke when the
 * group matches, or when the current group is a global listener. _currentGroupIndex indexes
 * _groups and is shared by the click handlers, the message paths and StoreAppSettings, which saves
 * each selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AnalyzerInterface;
using AnalyzerInterface.Utils;
using PTAnalyzer.Interops;
using PTAnalyzer.Properties;
using TradeStation.WinForms.Controls;
using TradeStation.WinForms.Controls.Controls;

namespace PTAnalyzer.Utils
{
    class SymbolLinkingHelper
    {
        private readonly IntPtr _windowHandle;
        private readonly AnalyzerView _form;
        /// <summary>
        /// Last symbol sent or received; an incoming change for this same symbol is ignored.
        /// </summary>
        private string _sCurrentSymbol;
        private bool _isLinked;
        /// <summary>
        /// -1 until a group is chosen or restored; otherwise an index into _groups.
        /// </summary>
        private int _currentGroupIndex = -1;
        private SymbolSettings _symbolSettings = new SymbolSettings();

        private readonly List<SymbolLinkingGroup> _groups = new List<SymbolLinkingGroup>();
        private readonly SymbolLinkButton _btnSymbolLink = new SymbolLinkButton();

        private const string LinkFileName = "SLink.xml";
        private const string LinkCaption = "S";
        /// <summary>
        /// Message id posted to _windowHandle with pointers to the group name and symbol strings as
        /// its two parameters.
        /// </summary>
        private const int SymbolMessage = 1027;
        /// <summary>
        /// Mask color: CreateBitmap paints pixels with it and MakeTransparent then clears every
        /// pixel of this color.
        /// </summary>
        private readonly Color _colorTransparent = Color.FromArgb(10, 210, 210);

        private SymbolLinkingHelper()
        { }

        public SymbolLinkingHelper(AnalyzerView form, IntPtr handle)
        {
            _windowHandle = handle;
            _form = form;
            _form.OnFireSymbolContext += _form_OnFireSymbolContext;
        }

        public void OnSymbolContextChange(string sGroup, string sSymbol)
        {
            // Acts only while linked to a group at a valid index and only when the symbol differs
            // from the one already shown.
            if (_isLinked && _currentGroupIndex != -1 && _currentGroupIndex >= 0 && _currentGroupIndex < _groups.Count && _sCurrentSymbol != sSymbol)
            {
                // A global listener takes changes from any group; other groups take only changes
                // sent under their own name.
                if (_groups[_currentGroupIndex].GroupName == sGroup || _groups[_currentGroupIndex].GroupType == (int)LinkGroupType.GlobalListener)
                {
                    _sCurrentSymbol = sSymbol;
                    // BeginInvoke queues the call on the form's thread and returns without
                    // waiting.
                    _form.BeginInvoke(new SymbolContextChangeHandler(_form.OnSymbolContextChange), sSymbol);
                }
            }

        }

        /// <summary>
        /// Format is name-R,G,B-type entries split by ';', e.g. "Red-255,0,0-1;Blue-0,0,255-1"
        /// gives two groups of type 1. Entries without exactly three '-' parts are skipped, so a
        /// name containing '-' is dropped; a color part that is not three integers makes Convert
        /// throw.
        /// </summary>
        public void SetGroups(string sGroups)
        {
            string[] sPairs = sGroups.Split(';');
            foreach (var sPair in sPairs)
            {
                string[] subPairs = sPair.Split('-');
                if (subPairs.Count() == 3)
                {
                    string[] rgb = subPairs[1].Split(',');
                    Color color = Color.FromArgb(Convert.ToInt32(rgb[0]), Convert.ToInt32(rgb[1]), Convert.ToInt32(rgb[2]));
                    _groups.Add(new SymbolLinkingGroup(){GroupName = subPairs[0], GroupColor = color, GroupType = Convert.ToInt32(subPairs[2])});
                }
            }
            // NotLinked is appended only when at least one group was parsed, so it is always the
            // last entry, which BtnSymbolLinkClick relies on when it saves _groups.Count - 1.
            if (_groups.Count > 0)
            {
                _groups.Add(new SymbolLinkingGroup(){GroupName = Resources.NotLinked, GroupColor = Color.DarkGray, GroupType = (int)LinkGroupType.NotLinked } );
                ConfigureSymbolLinking();
            }
        }


        private void _form_OnFireSymbolContext(string sSymbol)
        {
            // Only a real linked group posts; while NotLinked is chosen, the form's changes go
            // nowhere.
            if (_isLinked && _currentGroupIndex != -1 && _currentGroupIndex >= 0 && _currentGroupIndex < _groups.Count && _groups[_currentGroupIndex].GroupType != (int)LinkGroupType.NotLinked)
            {
                _sCurrentSymbol = sSymbol;
                // StringToHGlobalAuto copies each string into unmanaged memory, and those pointers
                // travel as the message parameters.
                NativeInterops.PostMessage(_windowHandle, SymbolMessage,
                                           Marshal.StringToHGlobalAuto(_groups[_currentGroupIndex].GroupName), Marshal.StringToHGlobalAuto(sSymbol));
            }
        }

        private void ContextMenuStripItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Caption and image are reset first; the global listener branch below replaces them
            // with its icon.
            _btnSymbolLink.Text = LinkCaption;
            _btnSymbolLink.Image = null;
            var groupInfo = e.ClickedItem.Tag as SymbolLinkingGroup;
            // This is an index into _groups, not into the menu. The menu order changes when
            // MoveItemToTop moves items.
            _currentGroupIndex = _groups.IndexOf(groupInfo);
            // Saved for every click, NotLinked included; a tag that is not a group gives -1, and
            // StoreAppSettings then rewrites the file with the previous settings.
            StoreAppSettings(_currentGroupIndex);
            
            if (groupInfo != null && groupInfo.GroupType != (int)LinkGroupType.NotLinked)
            {
                if (groupInfo.GroupType == (int)LinkGroupType.GlobalListener)
                {
                    _btnSymbolLink.Text = "";
                    _btnSymbolLink.Image = Resources.GListener;
                }
                _btnSymbolLink.BackColor = groupInfo.GroupColor;
                _btnSymbolLink.ShowCurves = true;
                _isLinked = true;
                MoveItemToTop(e.ClickedItem);
            }
            else
            {
                // Same grey off state as the one BtnSymbolLinkClick sets.
                _btnSymbolLink.BackColor = Color.FromArgb(115, 117, 117);
                _btnSymbolLink.ShowCurves = false;
                _isLinked = false;
            }
        }

        private void ConfigureSymbolLinking()
        {
            var barForm =ControlBarForm.GetInstance(_form);

            _btnSymbolLink.Text = LinkCaption;
            _btnSymbolLink.Click += BtnSymbolLinkClick;
            _btnSymbolLink.ContextMenuStrip = new ContextMenuStrip();

            //building the menu per group type
            LinkGroupType thisGroupType = LinkGroupType.GlobalSymbolLink;
            // A separator goes in whenever the type changes between neighbors, starting from
            // GlobalSymbolLink. E.g. types GlobalSymbolLink, GlobalSymbolLink, GlobalListener,
            // NotLinked give A, B, -, L, -, NotLinked.
            foreach (var group in _groups)
            {
                if (((int)thisGroupType) != group.GroupType)
                {
                    _btnSymbolLink.ContextMenuStrip.Items.Add("-");
                }
                thisGroupType = (LinkGroupType)group.GroupType;
                var tsi = _btnSymbolLink.ContextMenuStrip.Items.Add(group.GroupName);
                tsi.Tag = group;
                tsi.Image = CreateBitmap(group.GroupColor, thisGroupType);
            }

            _btnSymbolLink.ContextMenuStrip.ItemClicked += ContextMenuStripItemClicked;
            // Has to run after the menu is filled, because it finds the restored group's item by
            // its tag.
            SetGroupOnLoad();
            
            //adding the linking button to the menu
            barForm.Items.Add(_btnSymbolLink);
        }

        /// <summary>
        /// The NotLinked item never moves. Separators stay where they are, so after moves they may
        /// no longer sit between types.
        /// </summary>
        private void MoveItemToTop(ToolStripItem item)
        {
            if (item != null)
            {
                var groupInfo = item.Tag as SymbolLinkingGroup;
                if (groupInfo != null && groupInfo.GroupType != (int) LinkGroupType.NotLinked)
                {
                    _btnSymbolLink.ContextMenuStrip.Items.Remove(item);
                    _btnSymbolLink.ContextMenuStrip.Items.Insert(0, item);
                }
            }
        }


        private void SetGroupOnLoad()
        {
            Load(_form.GetProgramPath());
            // An empty name or a saved NotLinked group leaves linking off with _currentGroupIndex
            // at -1.
            if (!string.IsNullOrEmpty(_symbolSettings.GroupName) && _symbolSettings.GroupType != (int) LinkGroupType.NotLinked)
            {
                var onloadGroupName = _symbolSettings.GroupName;
                var index = 0;
                // Matched by name only; the first group with that name wins, and with no match
                // linking stays off.
                foreach (var group in _groups)
                {
                    if (group.GroupName == onloadGroupName)
                    {
                        if (group.GroupType == (int) LinkGroupType.GlobalListener)
                        {
                            _btnSymbolLink.Text = "";
                            _btnSymbolLink.Image = Resources.GListener;
                        }
                        _btnSymbolLink.BackColor = group.GroupColor;
                        _btnSymbolLink.ShowCurves = true;
                        _isLinked = true;
                        _currentGroupIndex = index;
                        // _currentGroupIndex is a list index, not a menu index: separators stand
                        // between group types in the menu, so the group's item is found by its tag.
                        if (group.GroupType == (int) LinkGroupType.NotLinked || _currentGroupIndex >= _btnSymbolLink.ContextMenuStrip.Items.Count)
                        {
                            break;
                        }
                        // Tags are compared by reference to the group object; when no item
                        // matches, FirstOrDefault gives null, which MoveItemToTop ignores.
                        var item = _btnSymbolLink.ContextMenuStrip.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Tag == group);
                        MoveItemToTop(item);
                        break;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// ShowCurves serves as the on/off state: a click turns linking on when it is off and off
        /// when it is on.
        /// </summary>
        private void BtnSymbolLinkClick(object sender, EventArgs e)
        {
            var isTurnedOFF = false;
            
            _btnSymbolLink.Text = LinkCaption;
            _btnSymbolLink.Image = null;
            if (!_btnSymbolLink.ShowCurves) //to turning ON from OFFstate
            {
                if (_currentGroupIndex == -1) //ckicking first time, start with default
                {
                    // _groups[0] is a parsed group, since the button is only built when SetGroups
                    // parsed at least one.
                    _btnSymbolLink.BackColor = _groups[0].GroupColor;
                    _currentGroupIndex = 0;
                    _btnSymbolLink.ShowCurves = true;
                    _isLinked = true;
                    StoreAppSettings(_currentGroupIndex);
                }
                else //if was OFF state, clicked the last group which was set
                {  //if clicking after button was previously OFF then checck what AS options where set
                    if (_groups[_currentGroupIndex].GroupType != (int)LinkGroupType.NotLinked)
                    {
                        _btnSymbolLink.BackColor = _groups[_currentGroupIndex].GroupColor;
                    }
                    else //the NON LINK group is saved, than start with the first group
                    {
                        // After a move to the top, menu item 0 is the last linked group picked from the menu,
                        // so turning back on resumes it.
                        var groupInfo = _btnSymbolLink.ContextMenuStrip.Items[0].Tag as SymbolLinkingGroup;
                        if (groupInfo != null)
                        {
                            _btnSymbolLink.BackColor = groupInfo.GroupColor;
                        }
                        // If item 0 carries no group, IndexOf gives -1, so StoreAppSettings keeps
                        // the old settings and the index checks in the message paths stay
                        // inactive.
                        _currentGroupIndex = _groups.IndexOf(groupInfo);
                    }
                    _btnSymbolLink.ShowCurves = true;
                    _isLinked = true;
                    StoreAppSettings(_currentGroupIndex);
                }
            }
            else //to turning OFF
            {
                isTurnedOFF = true;
            }

            if (isTurnedOFF)
            {
                _btnSymbolLink.BackColor = Color.FromArgb(115,117,117);
                _btnSymbolLink.ShowCurves = false;
                _isLinked = false;
                // The NotLinked group, the last in the list, is saved, so the next load leaves
                // linking off; the last group stays in _currentGroupIndex for turning back on.
                StoreAppSettings(_groups.Count - 1);
            }
        }

        /// <summary>
        /// Non-listener groups get an 18×18 swatch filled with the group color; global listeners
        /// use the listener icon.
        /// </summary>
        private Bitmap CreateBitmap(Color clr, LinkGroupType type)
        {
            Bitmap image;

            if (type == LinkGroupType.GlobalListener)
            {
                image = Resources.GListener;
            }
            else
            {
                image = new Bitmap(18, 18);

                for (int i = 0; i < image.Height; i++)
                {
                    for (int k = 0; k < image.Width; k++)
                        image.SetPixel(i, k, clr);
                }
            }

            if (type != LinkGroupType.NotLinked)
            {
                // Masks the top-left and bottom-left corner pixels so the left edge looks rounded;
                // the NotLinked swatch keeps square corners.
                image.SetPixel(0, 0, _colorTransparent);
                image.SetPixel(0, 1, _colorTransparent);
                image.SetPixel(0, 2, _colorTransparent);
                image.SetPixel(0, 3, _colorTransparent);

                image.SetPixel(1, 0, _colorTransparent);
                image.SetPixel(1, 1, _colorTransparent);

                image.SetPixel(1, 16, _colorTransparent);
                image.SetPixel(1, 17, _colorTransparent);

                image.SetPixel(0, 14, _colorTransparent);
                image.SetPixel(0, 15, _colorTransparent);
                image.SetPixel(0, 16, _colorTransparent);
                image.SetPixel(0, 17, _colorTransparent);
            }
            // Clears every pixel of the mask color, including any group color that equals it.
            image.MakeTransparent(_colorTransparent);
            return image;
        }

        private void StoreAppSettings(int iIndex)
        {
            // With -1 the settings are not changed but are still written to the file.
            if (iIndex != -1)
            {
                _symbolSettings.GroupName = _groups[iIndex].GroupName;
                _symbolSettings.GroupType = _groups[iIndex].GroupType;
            }
            Save(_form.GetProgramPath());
        }

        private void Save(string sPath)
        {
            try
            {
                var pathName = Path.Combine(sPath, LinkFileName);
                var xmls = new XmlSerializer (typeof (SymbolSettings));
                // Each save replaces the file; closing the XmlTextWriter also closes the
                // FileStream under it.
                XmlWriter xml = new XmlTextWriter (new FileStream(pathName, FileMode.Create), Encoding.UTF8);
                xmls.Serialize(xml, _symbolSettings);
                xml.Close();
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception in Syblol Linking", ex);
            }
        }

        private void Load(string sPath)
        {
            try
            {
                var pathName = Path.Combine(sPath, LinkFileName);
                // Without the file the defaults stay, null name and type 0, so SetGroupOnLoad
                // restores nothing.
                if (File.Exists(pathName))
                {
                    var xmls = new XmlSerializer(typeof (SymbolSettings));
                    using (var fileStream = new FileStream(pathName, FileMode.Open))
                        _symbolSettings = (SymbolSettings)xmls.Deserialize(XmlReader.Create(fileStream));
                }
           }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception in Syblol Linking", ex);
            }
        }

        /// <summary>
        /// Matches the form's OnSymbolContextChange so it can be passed to BeginInvoke.
        /// </summary>
        public delegate void SymbolContextChangeHandler(string sSymbol);

    }

    /// <summary>
    /// XmlSerializer writes these public fields; Version is always written as 1 and nothing here
    /// reads it.
    /// </summary>
    [Serializable]
    public class SymbolSettings
    {
        public string       GroupName;
        public int          GroupType;
        public int          Version = 1;
    }
}
