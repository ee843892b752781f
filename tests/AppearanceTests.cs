/*
 * Checks how the window looks. The skin gallery groups the program's own skin first and the theme
 * skins apart, the delayed-data warning asks again when its box is left unticked, and a skin and
 * font size picked in a running window are applied, saved on exit and restored at the next start.
 * Private controls are reached by field name through Ui.Field and Ui.Call. Modal dialogs are
 * answered with the Answering and Tick helpers of GraphAnalyzerTests. Skin, up/down colours and
 * current font are process-wide, so the third test puts them back in its finally block.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using PTAControls;
using PTAnalyzer.Dialogs;
using PTAnalyzer.Properties;
using PTAnalyzer.Utils;
using Xunit;
using static PTAnalyzer.Tests.GraphAnalyzerTests;

namespace PTAnalyzer.Tests
{
    public class AppearanceTests
    {
        [Fact]
        public void TheSkinGalleryPutsTheProgramsSkinFirstAndThemeSkinsApart()
        {
            // The host's construction registers the program's skin.
            new GraphAnalyzer();
            // The gallery is initialized twice on the same item, so the checks below also prove
            // that a second call adds no groups or items. The exact group list and the sorted
            // comparison at the end would fail on any duplicate.
            var gallery = new RibbonGalleryBarItem();
            RibbonSkinHelper.InitSkinGallery(gallery);
            RibbonSkinHelper.InitSkinGallery(gallery);

            // Exactly two groups, in this order.
            Assert.Equal(new[] { Resources.Main, Resources.Theme }, gallery.Gallery.Groups.Select(g => g.Caption));
            GalleryItem first = gallery.Gallery.Groups[0].Items[0];
            // The program's own skin is recognized by its hint, not its caption, and must be the
            // very first item.
            Assert.Equal(Resources.OptionStation_Pro, first.Hint);
            Assert.NotEmpty(gallery.Gallery.Groups[1].Items);
            // Theme skins sit only in the second group, and that group may not be empty.
            Assert.All(gallery.Gallery.Groups[1].Items, i => Assert.True(SkinCollectionHelper.IsThemeSkin(i.Caption)));
            Assert.DoesNotContain(gallery.Gallery.Groups[0].Items, i => SkinCollectionHelper.IsThemeSkin(i.Caption));
            var shown = gallery.Gallery.Groups.SelectMany(g => g.Items).Select(i => i.Caption).ToList();
            // Every registered skin except the excluded ones is shown exactly once across both
            // groups; sorting both sides makes group order irrelevant.
            Assert.Equal(SkinManager.Default.Skins.Select(s => s.SkinName).Except(SkinsHelper.ExcludeSkins).OrderBy(n => n), shown.OrderBy(n => n));
            // Exactly one item is checked, and it is the skin in use.
            Assert.Equal(UserLookAndFeel.Default.SkinName, gallery.Gallery.Groups.SelectMany(g => g.Items).Single(i => i.Checked).Caption);
        }

        [Fact]
        public void TheDelayedDataWarningAsksAgainWhenItsBoxIsLeftUnticked()
        {
            bool again = false;
            // Tick(false) closes the dialog with its box unticked, so ShowMessage must return true
            // to ask next time; the 1 proves exactly one modal dialog opened.
            Assert.Equal(1, Answering(Tick(false), () => again = WarningDelayedData.ShowMessage()));
            Assert.True(again);
        }

        [Fact]
        public void APickedSkinIsAppliedAndTheFontSizeIsStoredForTheNextStart()
        {
            // Skin and colours are process-wide, so they are captured here and restored in
            // finally, whatever the test does.
            string skin = UserLookAndFeel.Default.SkinName;
            Color up = AnalyzerInterface.Constants.UpColor, down = AnalyzerInterface.Constants.DownColor;
            try
            {
                using (var data = new TestData())
                {
                    WithWindow(data, (analyzer, view) =>
                    {
                        var gallery = Ui.Field<RibbonGalleryBarItem>(view, "rgbiSkins").Gallery;
                        // OnItemClick is invoked by reflection to act as a user's click on the
                        // item found in the first group.
                        Ui.Call(gallery, "OnItemClick", gallery.Groups[0].Items.Single(i => i.Caption == "Metropolis Dark"));
                        Assert.Equal("Metropolis Dark", UserLookAndFeel.Default.SkinName);
                        Assert.Equal("Metropolis Dark", Settings(view).Skin);
                        // The analysis panel's background follows the new skin's grid row colour.
                        Assert.Equal(SkinsHelper.GetGridRowBackColor(view.LookAndFeel), Ui.Field<Control>(view, "panelAnalyze").BackColor);

                        var fontSize = Ui.Field<BarEditItem>(view, "cbFontSize");
                        // The bar item's editor only exists as a ComboBoxEdit somewhere in the
                        // control tree; it is matched by sharing the item's repository properties.
                        ComboBoxEdit box = All(view).OfType<ComboBoxEdit>().Single(c => c.Properties == fontSize.Edit);
                        // Picking index 3 opens exactly one dialog, closed unanswered, and the
                        // stored font becomes 12 points.
                        Assert.Equal(1, Answering(dialog => dialog.Close(), () => box.SelectedIndex = 3));
                        Assert.Equal(12f, FontsHelper.FontFromString(Settings(view).Font).Size);
                    });
                    // Saved on exit, both come back at the next start.
                    WithWindow(data, (analyzer, view) =>
                    {
                        // The second window uses the same data folder, so it reads what the first
                        // one saved when it closed.
                        Assert.Equal("Metropolis Dark", UserLookAndFeel.Default.SkinName);
                        Assert.Equal(12f, FontsHelper.GetCurrentFont().Size);
                        Assert.Equal(12, Ui.Field<BarEditItem>(view, "cbFontSize").EditValue);
                    });
                    // A settings file that cannot be read: the window still opens, in the default font.
                    File.WriteAllText(Path.Combine(data.Folder, "OSPro", "PTASettings.xml"), "<NewDataSet><broken");
                    // The font is reset so the 9 points asserted below comes from this start and
                    // not from the 12 points left by the earlier windows.
                    FontsHelper.ResetCurrentFont();
                    // Ui.Start is called directly rather than through WithWindow, because
                    // WithWindow would also wait for SPY to load.
                    GraphAnalyzer again = Ui.Start(data);
                    Assert.True(again.Form.Visible);
                    Assert.Equal(9f, FontsHelper.GetCurrentFont().Size);
                    again.Close();
                }
            }
            finally
            {
                UserLookAndFeel.Default.SkinName = skin;
                AnalyzerInterface.Constants.UpColor = up;
                AnalyzerInterface.Constants.DownColor = down;
                FontsHelper.ResetCurrentFont();
            }
        }
    }
}
