/*
 * Tests the main form's menu file handling: saving, reopening, rejecting a file of the wrong size,
 * refusing a save when a lane or group name is empty, and reporting a failed write. Each test
 * queues dialog answers with Answer before it starts the action, because the action shows those
 * dialogs. It then calls private form methods by name with Call, or fires handlers with Raise.
 * Finally it checks the form's raw buffers and controls.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DorneVex.Tests
{
    public unsafe class MenuFileTest : FormTest, IDisposable
    {
        // A folder of its own, which the file dialogs list at once.
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        private string path
        {
            get { return Path.Combine(folder, "menu.mnu"); }
        }

        // One enabled product, CHIPS, in all twelve ALL RECIPE lanes.
        public MenuFileTest()
        {
            SetName(0, 0, "CHIPS");
            Product(0)[667] = 1;
            for (int lane = 0; lane < 12; lane++)
            {
                // Offsets 420834 to 420845 are the twelve lanes, and saving is refused while any
                // of them is 0.
                Menu[420834 + lane] = 1;
            }
        }

        void IDisposable.Dispose()
        {
            // The folder is deleted recursively before the base Dispose runs.
            Directory.Delete(folder, true);
            Dispose();
        }

        private bool SaveAs(string fileName)
        {
            Get<SaveFileDialog>("dlgSaveFile").FileName = fileName;
            Answer(DialogResult.OK);
            return (bool)Call("saveAsNewMenuFile");
        }

        private void SetFileName(string fileName)
        {
            // Setting the private menuFileName field through reflection lets saveMenuFile write to
            // a known path without showing a dialog.
            typeof(frmMain).GetField("menuFileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, fileName);
        }

        private bool Open(string fileName)
        {
            Get<OpenFileDialog>("dlgOpenFile").FileName = fileName;
            // The answers are used in order: No for the first question, as msiNew_Click also takes
            // before clearing, then OK for the file dialog.
            Answer(DialogResult.No, DialogResult.OK);
            return (bool)Call("openMenuFile");
        }

        [Fact]
        public void SavingThenOpeningGivesBackTheSameMenu()
        {
            Groups[2] = 1;
            Groups[39] = (byte)'G';
            *(ushort*)(Product(0) + 586) = 180;
            Assert.True(SaveAs(path));
            Assert.Equal("LANRILIN MenuSync - " + path, form.Text);
            byte[] saved = File.ReadAllBytes(path);
            // A saved menu is 423305 bytes long, and the next test shows that a file of any other
            // length is rejected.
            Assert.Equal(423305, saved.Length);

            Answer(DialogResult.No);
            // Answering No to New clears the menu without saving, so the values checked below must
            // come from the reopened file.
            Raise("msiNew_Click");
            Assert.Equal(0, Product(0)[667]);
            Assert.True(Open(path));

            Assert.Equal(180, Word(0, 586));
            Assert.Equal("CHIPS", Name(0, 0));
            Assert.Equal(1, Groups[2]);
            Assert.Equal("G", Get<DataGridView>("dgvMenuGroups").Rows[0].Cells[1].Value);
            Assert.Equal("CHIPS", Get<ComboBox>("lane1").SelectedItem);
            Assert.True(Get<Panel>("pnlMenuProducts").Visible);
        }

        [Fact]
        public void AFileOfAnotherLengthGivesTheDefaultMenuAndNoFileName()
        {
            File.WriteAllBytes(path, new byte[100]);
            Assert.False(Open(path));
            Assert.Equal(0, Product(0)[667]);
            Assert.Equal("LANRILIN MenuSync - ", form.Text);
            Assert.Equal("", Get<string>("menuFileName"));
        }

        [Fact]
        public void SavingIsRefusedWhileAnAllRecipeLaneIsEmpty()
        {
            Menu[420834 + 7] = 0;
            var shown = Answer(DialogResult.OK);
            Assert.False((bool)Call("saveMenuFile"));
            Assert.Equal("Select Product In All Lanes ", shown[0]);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void SavingFillsEmptyNamesAndSwitchesOffProductsWithNoName()
        {
            // Product 1 is enabled but has no name, so saving switches it off. Product 2 has only
            // name slot 4 set, and saving copies that name into its empty slots, such as 0 and 9.
            Product(1)[667] = 1;
            SetName(2, 4, "FRITES");
            Product(2)[667] = 1;
            SetFileName(path);
            Assert.True((bool)Call("saveMenuFile"));

            Assert.Equal(0, Product(1)[667]);
            Assert.Equal("FRITES", Name(2, 0));
            Assert.Equal("FRITES", Name(2, 9));
            Assert.Equal("CHIPS", Name(0, 3));
        }

        [Fact]
        public void AFailedWriteIsReported()
        {
            var shown = Answer(DialogResult.OK);
            // The folder is a directory, not a file, so writing to it fails.
            SetFileName(folder);
            Assert.False((bool)Call("saveMenuFile"));
            Assert.StartsWith("Can not write menu file!", shown[0]);
        }

        [Fact]
        public void NewAsksFirstAndYesStopsOnAnEmptyGroupName()
        {
            Answer(DialogResult.Cancel);
            Raise("msiNew_Click");
            Assert.Equal(1, Product(0)[667]);

            Groups[2] = 1;
            // Yes tries to save first, and that fails on the empty name of group 1. The failure is
            // the second message shown, and New stops, so the product stays enabled.
            var shown = Answer(DialogResult.Yes, DialogResult.OK);
            Raise("msiNew_Click");
            Assert.Equal("Can not save file. Group 1 name is empty!", shown[1]);
            Assert.Equal(1, Product(0)[667]);
        }
    }
}
