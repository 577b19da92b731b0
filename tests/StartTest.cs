/*
 * Checks the state right after start-up: an empty default menu, with the products page showing and
 * product one selected, and that the About box closes.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DorneVex.Tests
{
    public unsafe class StartTest : FormTest
    {
        [Fact]
        public void StartsOnTheEmptyDefaultMenuWithProductOneOnTheProductsPage()
        {
            Assert.Equal("LANRILIN MenuSync - ", form.Text);
            Assert.True(Get<Panel>("pnlMenuProducts").Visible);
            DataGridView items = Get<DataGridView>("dgvMenuItems");
            // The grid always holds 40 rows, and column 0 shows 1-based numbers.
            Assert.Equal(40, items.Rows.Count);
            Assert.Equal(0, items.SelectedRows[0].Index);
            Assert.Equal("40", items.Rows[39].Cells[0].Value);
            Assert.Equal(0, Groups[2]);
            Assert.Equal(0, Menu[420834]);
        }

        [Fact]
        public void AboutOpensAndCloses()
        {
            // The OK is queued before About opens, so its modal box closes and no modal form
            // remains.
            Answer(DialogResult.OK);
            Raise("msiAbout_Click");
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Modal);
        }
    }
}
