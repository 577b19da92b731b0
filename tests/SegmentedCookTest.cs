/*
 * Tests the segmented-cook page, which each test opens first. Edits go through its own time picker
 * and number editor. Refused edits are checked by queueing answers for the message boxes and
 * reading back the texts shown. Segments use six-byte slots from offset 592: the time comes first,
 * the temperature at 594 and the flex at 596, and the three shake times follow at 670, 676 and
 * 682.
 */
using System.Windows.Forms;
using Xunit;

namespace DorneVex.Tests
{
    public unsafe class SegmentedCookTest : FormTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts on this page.
        /// </summary>
        public SegmentedCookTest()
        {
            Raise("msiSegmentedCook_Click");
        }

        private void EditSegmentTime(int segment, int seconds)
        {
            EditTime("txtSCMode" + segment + "Time_Click", seconds, "dtpSCTimeInput");
        }

        [Fact]
        public void ASegmentTimeThatFitsIsStoredAndShown()
        {
            *(ushort*)(Product(0) + 586) = 300;
            // Segment n's time is stored at 592 + 6 × (n − 1), here 592 and 598. The two times,
            // 120 and 180, add up to exactly the 300-second cook time.
            EditSegmentTime(1, 120);
            EditSegmentTime(2, 180);
            Assert.Equal(120, Word(0, 592));
            Assert.Equal(180, Word(0, 598));
            Assert.Equal("00:03:00", Get<TextBox[]>("txtSCCookTime")[1].Text);
        }

        [Fact]
        public void ASegmentTimePastTheCookTimeOrOverAnHourIsRefused()
        {
            *(ushort*)(Product(0) + 586) = 300;
            EditSegmentTime(1, 120);
            // The two queued OKs close the two refusal messages, and their texts are collected in
            // order.
            var shown = Answer(DialogResult.OK, DialogResult.OK);
            EditSegmentTime(2, 200);
            Assert.Equal(0, Word(0, 598));

            *(ushort*)(Product(0) + 586) = 5000;
            // 3601 seconds is refused for exceeding one hour, even though the cook time of 5000
            // would allow it.
            EditSegmentTime(3, 3601);
            Assert.Equal(0, Word(0, 604));
            Assert.Contains("less than or equal to Total Cook Time", shown[0]);
            Assert.Contains("from 00:00:00 to 01:00:00", shown[1]);
        }

        [Fact]
        public void ShakeTimesKeepTheirOrderBelowTheCookTime()
        {
            *(ushort*)(Product(0) + 586) = 600;
            // The refused edits are 50 (below shake 1), 150 (below shake 2), 600 (not below the
            // 600-second cook time) and 250 (shake 1 above shake 2). 300 is accepted last.
            var shown = Answer(DialogResult.OK, DialogResult.OK, DialogResult.OK, DialogResult.OK);
            EditTime("txtSCShake1Time_Click", 100, "dtpSCTimeInput");
            EditTime("txtSCShake2Time_Click", 50, "dtpSCTimeInput");
            EditTime("txtSCShake2Time_Click", 200, "dtpSCTimeInput");
            EditTime("txtSCShake3Time_Click", 150, "dtpSCTimeInput");
            EditTime("txtSCShake3Time_Click", 600, "dtpSCTimeInput");
            EditTime("txtSCShake1Time_Click", 250, "dtpSCTimeInput");
            EditTime("txtSCShake3Time_Click", 300, "dtpSCTimeInput");

            Assert.Equal(100, Word(0, 670));
            Assert.Equal(200, Word(0, 676));
            Assert.Equal(300, Word(0, 682));
            Assert.Equal(4, shown.Count);
            Assert.Contains("greater than shake1 and shake2 times", shown[1]);
            Assert.Contains("less than shake 2 and shake3 times", shown[3]);
        }

        [Fact]
        public void SegmentTemperatureAndFlexGoThroughTheNumberEditor()
        {
            EditNumber("txtSCCookTemp6_Click", 400, "nudSCDecimalInput");
            // Opening the flex editor caps the number editor at 255.
            Raise("txtSCCookFlex6_Click");
            Assert.Equal(255, Get<NumericUpDown>("nudSCDecimalInput").Maximum);
            EditNumber("txtSCCookFlex6_Click", 9, "nudSCDecimalInput");
            // Segment 6 lies 5 slots of 6 bytes past segment 1.
            Assert.Equal(400, Word(0, 594 + 5 * 6));
            Assert.Equal(9, Product(0)[596 + 5 * 6]);
            Assert.Equal("400", Get<TextBox[]>("txtSCCookTemp")[5].Text);
        }

        [Fact]
        public void ShakeListsStoreTheirIndex()
        {
            // Each combo stores its raw selected index, and the index stays selected afterwards.
            Get<ComboBox>("cbSCShake3Tone").SelectedIndex = 2;
            Get<ComboBox>("cbSCShake1Name").SelectedIndex = 3;
            Assert.Equal(2, Product(0)[686]);
            Assert.Equal(3, Product(0)[673]);
            Assert.Equal(2, Get<ComboBox>("cbSCShake3Tone").SelectedIndex);
        }

        [Fact]
        public void ItsInputLanguageSwitchesTheNamesWhileThePageShows()
        {
            SetName(0, 0, "CHIPS");
            SetName(0, 4, "PATATAS");
            // The page's own language combo redraws the shared grid. Returning to the products
            // page shows slot 0 again.
            Get<ComboBox>("cbSCInputLanguage").SelectedIndex = 4;
            Assert.Equal("PATATAS", Get<DataGridView>("dgvMenuItems").Rows[0].Cells[1].Value);
            Raise("msiProducts_Click");
            Assert.Equal("CHIPS", Get<DataGridView>("dgvMenuItems").Rows[0].Cells[1].Value);
        }

        [Fact]
        public void ClosingTheWindowCommitsAnOpenSegmentEditorFirst()
        {
            *(ushort*)(Product(0) + 586) = 300;
            // The picker value is set but never confirmed, so only closing can commit it.
            Raise("txtSCMode1Time_Click");
            Get<DateTimePicker>("dtpSCTimeInput").Value = System.DateTime.Today.AddSeconds(90);
            var shown = Answer(DialogResult.Cancel);
            // The segment time must be saved before the save prompt appears. Answering Cancel to
            // the prompt keeps the form open.
            form.Close();

            Assert.Equal(90, Word(0, 592));
            Assert.Equal(new[] { "Save menu file?" }, shown);
            Assert.True(form.Visible);
        }
    }
}
