/*
 * Drives the editor's main window, map selector, element editor, about box and save flow end to
 * end, answering each dialog through Ui.Answering. OpenMap and Swap repeat the user's steps:
 * choose a map in the selector, then double-click a grid row and pick a replacement element.
 * MapFile writes a scratch map in which each byte equals the low byte of its index, so a save can
 * be checked byte by byte against what should change. Every test starts from the shipped catalogue
 * loaded by WithCatalogue, and each test instance gets its own temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Cartographer.Tests
{
    public class EditorTests : WithCatalogue
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        /// <summary>
        /// Shows the main window first, then answers the selector raised by the open handler by
        /// choosing the grid row and pressing OK. The caller owns the returned window and must
        /// dispose it.
        /// </summary>
        private static MainUI OpenMap(int row)
        {
            var ui = new MainUI();
            ui.Show();
            Ui.Answering(() => Ui.Call(ui, "mnuFileOpen_Click", ui, EventArgs.Empty), form =>
            {
                var grid = Ui.Get<DataGrid>(form, "dgMaps");
                grid.CurrentRowIndex = row;
                Ui.Get<Button>(form, "btnOK").PerformClick();
            });
            return ui;
        }

        /// <summary>
        /// Selects the map grid row and double-clicks it, then picks the element at the given index
        /// in the editor's list and confirms. This sets that entry's current element.
        /// </summary>
        private static void Swap(MainUI ui, int row, int element)
        {
            Ui.Get<DataGrid>(ui, "dgMap").CurrentRowIndex = row;
            Ui.Answering(() => Ui.Call(ui, "dgMap_DoubleClick", ui, EventArgs.Empty), form =>
            {
                Ui.Get<ComboBox>(form, "cboCurrent").SelectedIndex = element;
                Ui.Get<Button>(form, "btnOK").PerformClick();
            });
        }

        private string MapFile(string name, int size)
        {
            string path = Path.Combine(folder, name);
            // Byte i holds i cast to byte, so index 0x48 holds 0x48 before any save. Sizes above
            // 256 would repeat values.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        [Fact]
        public void StartLoadsTheCatalogueAndBuildsTheMainWindow()
        {
            Assert.Equal(new[] { "Training Yard", "Canyon Run", "Blue Base" }, MapKeys.Maps.Cast<Map>().Select(m => m.Title));
            using (var ui = new MainUI())
            {
                Assert.Equal(new[] { "&File", "&Help" }, ui.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
                Assert.Contains(ui.Controls.OfType<DataGrid>(), g => g.Dock == DockStyle.Fill);
                Assert.Single(ui.Controls.OfType<StatusBar>());
                Assert.NotNull(ui.Icon);
            }
        }

        [Fact]
        public void StartWithAMalformedCatalogueShowsTheReasonAndOpensNoWindow()
        {
            // Truncated XML makes loading the catalogue fail at start.
            File.WriteAllText(KeyFile, "<maps><map title=");
            var shown = new List<string>();
            var windows = Ui.Answering(() => Ui.Call(typeof(MainUI), "Main"), Ui.Reply(DialogResult.OK, shown));
            Assert.StartsWith("The map data could not be loaded from MapKeys.ctg: ", shown.Single());
            // The message must be longer than its fixed prefix, so at least some of the reason
            // follows it.
            Assert.True(shown[0].Length > 52, "the reason follows");
            Assert.DoesNotContain(windows, w => w is MainUI);
        }

        [Fact]
        public void OpenListsEveryMapAndFillsTheGridWithTheChosenMapsEntries()
        {
            using (MainUI ui = OpenMap(1))
            {
                // The grid is bound to the map's own entry collection, so edits change the same
                // entry objects in place.
                var entries = (ElementEntryCollection)Ui.Get<DataGrid>(ui, "dgMap").DataSource;
                Assert.Equal(new[] { "Ghost", "Banshee", "Plasma Rifle", "Needler", "Elite", "Grunt" }, entries.Cast<ElementEntry>().Select(e => e.Original.Title));
                Assert.Same(MapKeys.Maps[1].Entries[0], entries[0]);
            }
        }

        [Fact]
        public void OkWithNoMapChosenWarnsAndKeepsTheSelectorOpen()
        {
            // An empty catalogue leaves the selector with no map to choose.
            Load("<maps></maps>");
            var shown = new List<string>();
            using (var selector = new MapSelector())
            {
                DialogResult result = DialogResult.None;
                Ui.Answering(() => result = selector.ShowDialog(),
                    form => Ui.Get<Button>(form, "btnOK").PerformClick(),
                    box => { Ui.Reply(DialogResult.OK, shown)(box); selector.BeginInvoke(new Action(selector.Close)); });
                Assert.Equal(new[] { "Please select a map first." }, shown);
                Assert.Equal(DialogResult.Cancel, result);
            }
        }

        [Fact]
        public void TheElementEditorShowsTheOriginalAndSetsCurrentOnlyOnOk()
        {
            using (MainUI ui = OpenMap(1))
            {
                Map map = Ui.Get<Map>(ui, "map");
                Ui.Get<DataGrid>(ui, "dgMap").CurrentRowIndex = 2;
                Ui.Answering(() => Ui.Call(ui, "dgMap_DoubleClick", ui, EventArgs.Empty), form =>
                {
                    Assert.Equal("Plasma Rifle", Ui.Get<Label>(form, "lblOriginal").Text);
                    Assert.Equal(map.Elements[2].Description, Ui.Get<TextBox>(form, "txtOriginal").Text);
                    Assert.NotNull(Ui.Get<PictureBox>(form, "picOriginal").Image);
                    var combo = Ui.Get<ComboBox>(form, "cboCurrent");
                    Assert.Equal(map.Elements.Cast<Element>().Select(e => e.Title), combo.Items.Cast<Element>().Select(e => combo.GetItemText(e)));
                    combo.SelectedIndex = 3;
                    Assert.Equal("Needler: a weapon that lies in the map to be picked up.", Ui.Get<TextBox>(form, "txtCurrent").Text);
                    Assert.NotNull(Ui.Get<PictureBox>(form, "picCurrent").Image);
                    Ui.Get<Button>(form, "btnCancel").PerformClick();
                });
                // Cancel leaves the entry untouched, so the map records no change.
                Assert.False(map.Changed);

                Swap(ui, 2, 3);
                Assert.Same(map.Elements[3], map.Entries[2].Current);

                // Assigns an element from another map directly. Cancelling the editor must keep
                // that element instead of resetting Current to an item of the list.
                Element elsewhere = MapKeys.Maps[0].Elements[0];
                map.Entries[0].Current = elsewhere;
                Ui.Get<DataGrid>(ui, "dgMap").CurrentRowIndex = 0;
                Ui.Answering(() => Ui.Call(ui, "dgMap_DoubleClick", ui, EventArgs.Empty), form => Ui.Get<Button>(form, "btnCancel").PerformClick());
                Assert.Same(elsewhere, map.Entries[0].Current);
            }
        }

        [Fact]
        public void SaveWritesEachChangedEntryBigEndianAtItsOriginalOffsetAndKeepsEveryOtherByte()
        {
            using (MainUI ui = OpenMap(1))
            {
                var save = Ui.Get<MenuItem>(ui, "mnuFileSave");
                // The Save item's enabled state is refreshed when the File menu opens, so the
                // popup handler runs before each check.
                Ui.Call(ui, "mnuFile_Popup", ui, EventArgs.Empty);
                Assert.False(save.Enabled);
                Swap(ui, 2, 3);
                Ui.Call(ui, "mnuFile_Popup", ui, EventArgs.Empty);
                Assert.True(save.Enabled);

                // A 128-byte file whose name matches the map, as the save dialog's filter expects.
                string path = MapFile("canyon.map", 128);
                byte[] before = File.ReadAllBytes(path);
                var shown = new List<string>();
                Ui.Answering(() => Ui.Call(ui, "mnuFileSave_Click", ui, EventArgs.Empty), Ui.SaveAs(path), Ui.Reply(DialogResult.OK, shown));

                Assert.StartsWith("canyon.map|canyon.map|", Ui.Get<SaveFileDialog>(ui, "sfdMain").Filter);
                Assert.Equal(new[] { "The map was saved." }, shown);
                byte[] after = File.ReadAllBytes(path);
                // Only the four bytes from 0x48 to 0x4B change, for the entry swapped at row 2.
                Assert.Equal(new byte[] { 0xE4, 0x04, 0x03, 0x03 }, after.Skip(0x48).Take(4));
                // Every byte before 0x48 and from 0x4C on must still be as MapFile wrote it.
                Assert.Equal(before.Take(0x48).Concat(before.Skip(0x4C)), after.Take(0x48).Concat(after.Skip(0x4C)));
            }
        }

        [Fact]
        public void SaveAsksBeforeWritingAFileOfAnotherNameOrSize()
        {
            using (MainUI ui = OpenMap(1))
            {
                Swap(ui, 0, 1);
                var shown = new List<string>();
                string otherName = MapFile("other.map", 128);
                // Answering No to the name prompt cancels the save.
                Ui.Answering(() => Ui.Call(ui, "mnuFileSave_Click", ui, EventArgs.Empty), Ui.SaveAs(otherName), Ui.Reply(DialogResult.No, shown));
                Assert.Equal(new[] { "The file name does not match the selected map. Save anyway?" }, shown);
                // Byte 0x40 still equals its index, so nothing was written.
                Assert.Equal(0x40, File.ReadAllBytes(otherName)[0x40]);

                shown.Clear();
                // The same name in another case, with a smaller size. Only the size prompt is
                // expected, so the name check ignores case.
                string otherSize = MapFile("CANYON.MAP", 100);
                Ui.Answering(() => Ui.Call(ui, "mnuFileSave_Click", ui, EventArgs.Empty), Ui.SaveAs(otherSize), Ui.Reply(DialogResult.Yes, shown), Ui.Reply(DialogResult.OK, shown));
                Assert.Equal(new[] { "The file size does not match the selected map. Save anyway?", "The map was saved." }, shown);
                // Row 0's swap is written at 0x40 even though the file is only 100 bytes long.
                Assert.Equal(new byte[] { 0xE4, 0x02, 0x03, 0x01 }, File.ReadAllBytes(otherSize).Skip(0x40).Take(4));
            }
        }

        [Fact]
        public void SaveShowsTheReasonWhenTheFileCannotBeWritten()
        {
            using (MainUI ui = OpenMap(1))
            {
                Swap(ui, 0, 1);
                string path = MapFile("canyon.map", 128);
                var shown = new List<string>();
                // Holding the file open with no sharing makes the save's write fail.
                using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    Ui.Answering(() => Ui.Call(ui, "mnuFileSave_Click", ui, EventArgs.Empty), Ui.SaveAs(path), Ui.Reply(DialogResult.OK, shown));
                Assert.StartsWith("The map could not be saved: ", shown.Single());
            }
        }

        [Fact]
        public void AboutShowsItsPictureCreditsAndIcon()
        {
            using (var ui = new MainUI())
            {
                Ui.Answering(() => Ui.Call(ui, "mnuHelpAbout_Click", ui, EventArgs.Empty), form =>
                {
                    Assert.IsType<AboutDialog>(form);
                    Assert.NotNull(Ui.Get<PictureBox>(form, "pbIco").Image);
                    Assert.Contains("Quillon", Ui.Get<Label>(form, "lblCredits").Text);
                    Assert.NotNull(form.Icon);
                    form.Close();
                });
            }
        }

        [Fact]
        public void ExitClosesTheMainWindow()
        {
            var ui = new MainUI();
            ui.Show();
            Ui.Call(ui, "mnuFileExit_Click", ui, EventArgs.Empty);
            // Exit closes the shown window, and closing it disposes it.
            Assert.True(ui.IsDisposed);
        }
    }
}
