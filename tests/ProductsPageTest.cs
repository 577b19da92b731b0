/*
 * Tests the products page by writing bytes straight into a product record and raising the form's
 * handlers by name, then checking the editors and grid against the record, or the reverse.
 * Product(n) yields a byte pointer into product n's record, and Word reads a two-byte field from
 * it. The offsets are pinned by these round trips: 588 is the cook temperature, 586 the cook time
 * in seconds, 667 the enabled switch and 690 the after-cooking choice. SetName and Name read and
 * write a name in a given language slot.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DorneVex.Tests
{
    public unsafe class ProductsPageTest : FormTest
    {
        [Fact]
        public void ChoosingAProductShowsItsRecord()
        {
            // The record is filled before the page opens, so the values can only reach the editors
            // by being loaded from it. The cook time of 240 seconds should show as 00:04:00.
            SetName(3, 0, "WINGS");
            *(ushort*)(Product(3) + 588) = 350;
            *(ushort*)(Product(3) + 586) = 240;
            Product(3)[667] = 1;
            Product(3)[690] = 2;
            Product(3)[678] = 3;
            Raise("msiProducts_Click");
            DataGridView items = Get<DataGridView>("dgvMenuItems");
            // Moving the current cell to row 3 is what loads that product into the editors. Row
            // indexes match product indexes.
            items.CurrentCell = items.Rows[3].Cells[0];

            Assert.Equal("WINGS", Get<TextBox>("txtProductName").Text);
            Assert.Equal("WINGS", items.Rows[3].Cells[1].Value);
            Assert.Equal("350", Get<TextBox>("txtCookTemp").Text);
            Assert.Equal("00:04:00", Get<TextBox>("txtCookTime").Text);
            Assert.True(Get<RadioButton>("rbProductEnabled").Checked);
            Assert.Equal(2, Get<ComboBox>("cbAfterCooking").SelectedIndex);
            Assert.Equal(3, Get<ComboBox>("cbSCShake2Mode").SelectedIndex);
            // Loading the shake-2 combo from the record must not write a different value back into
            // byte 678.
            Assert.Equal(3, Product(3)[678]);
        }

        [Fact]
        public void TheNameEditorStoresTwoLinesInTheInputLanguage()
        {
            // Input language 1 sends the edit to name slot 1, so slot 0 must stay empty.
            Get<ComboBox>("cbInputLanguage").SelectedIndex = 1;
            Raise("txtProductName_Click");
            TextBox editor = Get<TextBox>("txtNameInput");
            Assert.True(editor.Visible);
            editor.Text = "FRIES\r\nHOT";
            Raise("txtNameInput_Leave");

            // The editor's CRLF line break is stored as a bare LF, and the grid shows the stored
            // form. The name text box converts it back to CRLF.
            Assert.Equal("FRIES\nHOT", Name(0, 1));
            Assert.Equal("", Name(0, 0));
            Assert.Equal("FRIES\nHOT", Get<DataGridView>("dgvMenuItems").Rows[0].Cells[1].Value);
            Assert.Equal("FRIES\r\nHOT", Get<TextBox>("txtProductName").Text);
        }

        [Fact]
        public void TheNameEditorRefusesLongLinesAThirdLineAndUnmappedCharacters()
        {
            Raise("txtProductName_Click");
            TextBox editor = Get<TextBox>("txtNameInput");
            editor.Text = "FRIES\r\nHOT";
            // Each refused text reverts to the last accepted one: a 10-character line, a
            // 13-character second line, a third line, and a character the input language does not
            // map.
            foreach (string refused in new[] { "FRIESFRIES", "FRIES\r\nHOTHOTHOTH", "A\r\nB\r\nC", "FRIES\u4E00" })
            {
                editor.Text = refused;
                Assert.Equal("FRIES\r\nHOT", editor.Text);
            }
            // A keypress of an unmapped character is swallowed by marking it handled.
            KeyPressEventArgs key = new KeyPressEventArgs('\u4E00');
            Call("txtEditName_KeyPress", editor, key);
            Assert.True(key.Handled);

            // Line-length limits depend on the input language. Under language 9, 7 characters
            // revert to the empty name loaded on reopening, while 6 are kept.
            Get<ComboBox>("cbInputLanguage").SelectedIndex = 9;
            Raise("txtProductName_Click");
            editor.Text = "ABCDEFG";
            Assert.Equal("", editor.Text);
            editor.Text = "ABCDEF";
            Assert.Equal("ABCDEF", editor.Text);
        }

        [Fact]
        public void PastingTextWithAnUnmappedCharacterPastesNothing()
        {
            Raise("txtProductName_Click");
            TextBox editor = Get<TextBox>("txtNameInput");
            // A paste containing one unmapped character is rejected as a whole, not filtered. The
            // key press is suppressed so the default paste cannot run either.
            Clipboard.SetText("HOT\u4E00");
            KeyEventArgs paste = new KeyEventArgs(Keys.Control | Keys.V);
            Call("txtEditName_KeyDown", editor, paste);
            Assert.Equal("", editor.Text);
            Assert.True(paste.SuppressKeyPress);
        }

        [Fact]
        public void NumberAndTimeEditorsStoreAndShowTheirField()
        {
            // 65535 is the largest value a two-byte field holds, and it is stored without
            // clipping.
            EditNumber("txtCookTemp_Click", 65535);
            Assert.Equal(65535, Word(0, 588));
            Assert.Equal("65535", Get<TextBox>("txtCookTemp").Text);

            // Opening the flex editor sets the number editor's maximum to 255, the range of a
            // one-byte field.
            Raise("txtCookFlex_Click");
            Assert.Equal(255, Get<NumericUpDown>("nudDecimalInput").Maximum);
            EditNumber("txtFilterCount_Click", 12);
            Assert.Equal(12, Product(0)[591]);
            // The filter count writes only byte 591, and its neighbour at 590 keeps zero.
            Assert.Equal(0, Product(0)[590]);

            EditTime("txtHoldTime_Click", 150);
            Assert.Equal(150, Word(0, 668));
            // 150 seconds is 2 minutes 30, shown as 00:02:30.
            Assert.Equal("00:02:30", Get<TextBox>("txtHoldTime").Text);
            EditTime("txtShake2Time_Click", 70);
            Assert.Equal(70, Word(0, 676));
        }

        [Fact]
        public void SwitchesAndTheAfterCookingListStoreTheirBytes()
        {
            // Each radio pair writes 1 or 0 into its own byte. Checking the disabled button clears
            // 666 again.
            Get<RadioButton>("rbProductEnabled").Checked = true;
            Get<RadioButton>("rbAIFEnabled").Checked = true;
            Assert.Equal(1, Product(0)[667]);
            Assert.Equal(1, Product(0)[666]);
            Get<RadioButton>("rbAIFDisabled").Checked = true;
            Get<RadioButton>("rbSegmentEnabled").Checked = true;
            Assert.Equal(0, Product(0)[666]);
            Assert.Equal(1, Product(0)[664]);

            Get<ComboBox>("cbAfterCooking").SelectedIndex = 3;
            Assert.Equal(3, Product(0)[690]);
        }

        [Fact]
        public void TheInputLanguageSwitchesTheNamesShown()
        {
            SetName(1, 0, "CHIPS");
            SetName(1, 2, "FRITES");
            // The grid is redrawn from name slot 2 as soon as the language changes.
            Get<ComboBox>("cbInputLanguage").SelectedIndex = 2;
            Assert.Equal("FRITES", Get<DataGridView>("dgvMenuItems").Rows[1].Cells[1].Value);
        }

        [Fact]
        public void ThePictureStepsThroughTheImageListAndWraps()
        {
            // With an empty image list, a click leaves the image index at 0.
            Raise("pbProductImage_Click");
            Assert.Equal(0, Product(0)[0]);

            ImageList images = Get<ImageList>("imlProducts");
            images.Images.Add(new Bitmap(8, 8));
            images.Images.Add(new Bitmap(8, 8));
            // With two images the index steps 0, 1 and then wraps back to 0, and a picture is
            // shown.
            Raise("pbProductImage_Click");
            Assert.Equal(1, Product(0)[0]);
            Raise("pbProductImage_Click");
            Assert.Equal(0, Product(0)[0]);
            Assert.NotNull(Get<PictureBox>("pbProductImage").Image);
        }
    }
}
