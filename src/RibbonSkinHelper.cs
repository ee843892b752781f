/*
 * Fills a ribbon skin gallery from the DevExpress skin manager and sets up its drop-down popup.
 * InitSkinGallery sorts the usable skins into two groups, Main (group 0) and Theme (group 1), and
 * marks the active skin. It moves the "OptionStation Pro" skin to the front with bitmaps taken
 * from resources. When the drop-down opens, Gallery_InitDropDownGallery copies the inline gallery
 * into the popup, sets it up and swaps each item to its large image. GetBaseName and GetHint map a
 * displayed skin name to the name used for its icons and to its resource hint.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using DevExpress.XtraBars;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.Utils.Drawing;

using PTAControls;

namespace PTAnalyzer
{
    public class RibbonSkinHelper
    {
        public static void InitSkinGallery(RibbonGalleryBarItem rgbiSkins)
        {
            BaseGallery gallery = rgbiSkins.Gallery;
            GalleryItemGroup group1 = new GalleryItemGroup();
            GalleryItemGroup group2 = new GalleryItemGroup();
            group1.Caption = Properties.Resources.Main;
            group2.Caption = Properties.Resources.Theme;
            // Clears all groups before adding Main and Theme, so the later Groups[0] and Groups[1]
            // lookups always mean Main and Theme in that order.
            gallery.Groups.Clear();
            gallery.Groups.AddRange(new GalleryItemGroup[] { group1, group2 });
            gallery.ImageSize = new Size(32, 16);
            gallery.AllowHoverImages = true;
            gallery.ColumnCount = 4;
            gallery.FixedHoverImageSize = false;
            gallery.ItemImageLocation = Locations.Right;
            gallery.ItemCheckMode = ItemCheckMode.SingleCheck;
            gallery.AllowMarqueeSelection = false;
            // Hooks the popup setup; the popup's items are built only when the drop-down is about
            // to open.
            rgbiSkins.Gallery.InitDropDownGallery += new InplaceGalleryEventHandler(Gallery_InitDropDownGallery);

            List<GalleryItem> items = new List<GalleryItem>();
            foreach (SkinContainer cnt in SkinManager.Default.Skins)
            {
                // Skips skins on the shared exclusion list and skins marked as embedded.
                if (!SkinsHelper.ExcludeSkins.Contains(cnt.SkinName) && !cnt.IsEmbedded)
                {
                    GalleryItem item = new GalleryItem();
                    // Icons are looked up under the base name, because some displayed names differ
                    // from the names the icon helper knows.
                    item.Image = SkinCollectionHelper.GetSkinIcon(GetBaseName(cnt.SkinName), SkinIconsSize.Small);
                    item.HoverImage = SkinCollectionHelper.GetSkinIcon(GetBaseName(cnt.SkinName), SkinIconsSize.Large);
                    item.Caption = cnt.SkinName;
                    item.Hint = GetHint(cnt.SkinName);
                    // SingleCheck mode lets only one item show as checked; this marks the skin
                    // that is in use now.
                    if (cnt.SkinName == UserLookAndFeel.Default.SkinName)
                        item.Checked = true;
                    items.Add(item);
                }
            }

            // When the "OptionStation Pro" skin exists, it is moved to index 0 so that it comes
            // first in its group.
            GalleryItem optionStationProSkin = items.Find(gi => gi.Caption == "OptionStation Pro");
            if (optionStationProSkin != null)
            {
                items.Remove(optionStationProSkin);
                items.Insert(0, optionStationProSkin);


                Bitmap optionStationProSkinSmall = Properties.Resources.OptionStationPro16x16;
                // Makes the color of the top-left pixel transparent, which treats that pixel as
                // the bitmap's background.
                optionStationProSkinSmall.MakeTransparent(optionStationProSkinSmall.GetPixel(0, 0));
                optionStationProSkin.Image = optionStationProSkinSmall;

                Bitmap optionStationProSkinLarge = Properties.Resources.OptionStationPro48x48;
                optionStationProSkinLarge.MakeTransparent(optionStationProSkinLarge.GetPixel(0, 0));
                optionStationProSkin.HoverImage = optionStationProSkinLarge;
            }

            foreach (GalleryItem item in items)
            {
                // Items are added in list order, so the moved skin comes first in whichever group
                // it joins.
                if (SkinCollectionHelper.IsThemeSkin(GetBaseName(item.Caption)))
                {
                    rgbiSkins.Gallery.Groups[1].Items.Add(item);
                }
                else
                {
                    rgbiSkins.Gallery.Groups[0].Items.Add(item);
                }
            }
        }

        private static string GetHint(string skinName)
        {
            // Spaces become underscores to build the resource key, for example "Dark Style"
            // becomes "Dark_Style".
            return Properties.Resources.ResourceManager.GetString(skinName.Replace(' ', '_'));
        }

        private static string GetBaseName(string name)
        {
            // Maps a displayed skin name to another skin name for icon and theme lookups, for
            // example "Halloween" becomes "Pumpkin"; any other name is passed through unchanged.
            switch (name)
            {
                case "London Fog":
                    return "Black";
                case "Dark Style":
                    return "DevExpress Dark Style";
                case "Halloween":
                    return "Pumpkin";
                case "Christmas":
                    return "Xmas 2008 Blue";
                case "Summer":
                    return "Summer 2008";
                default:
                    return name;
            }
        }

        static void Gallery_InitDropDownGallery(object sender, InplaceGalleryEventArgs e)
        {
            // The popup is copied from the inline gallery before it is set up, so the settings
            // below replace the copied ones.
            e.PopupGallery.CreateFrom(e.Item.Gallery);
            InitSkinPopupGallery(e.PopupGallery);

            // Set after InitSkinPopupGallery, so this Hide wins over the Show set there.
            e.PopupGallery.ShowScrollBar = ShowScrollBar.Hide;
            foreach (GalleryItemGroup group in e.PopupGallery.Groups)
            {
                foreach (GalleryItem item in group.Items)
                {
                    // Each item shows its large hover image directly and loses its hint. Groups
                    // with no items are hidden.
                    item.Image = item.HoverImage;
                    item.Hint = string.Empty;
                }
                group.Visible = group.Items.Count > 0;
            }
        }

        private static void InitSkinPopupGallery(InDropDownGallery popupGallery)
        {
            popupGallery.AllowFilter = false;
            popupGallery.AllowHoverImages = false;
            popupGallery.AutoSize = GallerySizeMode.Both;
            popupGallery.SizeMode = GallerySizeMode.Vertical;

            // The popup uses the size of the large skin icons, to match the HoverImage each item
            // is given.
            popupGallery.ImageSize = SkinCollectionHelper.SkinIconsLarge.ImageSize;

            popupGallery.ItemCheckMode = ItemCheckMode.SingleCheck;
            popupGallery.ItemImageLayout = ImageLayoutMode.ForceScaledAndCrop;
            popupGallery.ShowItemText = true;
            popupGallery.ShowGroupCaption = true;
            popupGallery.SynchWithInRibbonGallery = true;
            popupGallery.ShowScrollBar = ShowScrollBar.Show;
        }

        static void gallery_ItemClick(object sender, GalleryItemClickEventArgs e)
        {
        }
    }
}
