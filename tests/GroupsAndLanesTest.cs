using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DorneVex.Tests
{
    public unsafe class GroupsAndLanesTest : FormTest
    {
        // Two groups: BURGERS (enabled; CHEESE, PLAIN disabled, WINGS) and SIDES (disabled; CHIPS).
        public GroupsAndLanesTest()
        {
            Groups[2] = 2;
            Groups[4] = 1;
            SetGroupName(0, 0, "BURGERS");
            SetGroupName(1, 0, "SIDES");
            SetGroupName(0, 1, "BURGER-DE");
            SetProduct(0, "CHEESE", 1, 0x02);
            SetProduct(1, "PLAIN", 0, 0x02);
            SetProduct(2, "CHIPS", 1, 0x04);
            SetProduct(3, "WINGS", 1, 0x02);
            Raise("msiGroups_Click");
        }

        private static void SetGroupName(int group, int language, string name)
        {
            byte[] text = Encoding.UTF8.GetBytes(name + "\0");
            Marshal.Copy(text, 0, (IntPtr)(Groups + 39 + (language * 8 + group) * 28), text.Length);
        }

        private static void SetProduct(int product, string name, byte enabled, byte groups)
        {
            SetName(product, 0, name);
            Product(product)[667] = enabled;
            Product(product)[665] = groups;
        }

        private DataGridView GroupList
        {
            get { return Get<DataGridView>("dgvMenuGroups"); }
        }

        private DataGridView Members
        {
            get { return Get<DataGridView>("dgvMenuGroupProducts"); }
        }

        private void ChooseGroup(int group)
        {
            GroupList.CurrentCell = GroupList.Rows[group].Cells[0];
        }

        private void Commit(string name, object sender)
        {
            Call(name, sender, EventArgs.Empty);
        }

        private string[] Lane(int lane)
        {
            return Get<ComboBox>("lane" + lane).Items.Cast<string>().ToArray();
        }

        [Fact]
        public void TheGroupsListShowsNamesWithEnabledGroupsBold()
        {
            Assert.Equal("BURGERS", GroupList.Rows[0].Cells[1].Value);
            Assert.Equal("SIDES", GroupList.Rows[1].Cells[1].Value);
            Assert.True(GroupList.Rows[0].DefaultCellStyle.Font.Bold);
            Assert.False(GroupList.Rows[1].DefaultCellStyle.Font.Bold);
            Assert.Equal("WINGS", Members.Rows[3].Cells[2].Value);
        }

        [Fact]
        public void ChoosingAGroupShowsItsNameStateAndMembers()
        {
            ChooseGroup(1);
            Assert.Equal("SIDES", Get<TextBox>("txtGroupName").Text);
            Assert.True(Get<RadioButton>("rbGroupDisabled").Checked);
            Assert.Equal(new object[] { false, false, true, false }, Enumerable.Range(0, 4).Select(i => Members.Rows[i].Cells[1].Value));
        }

        [Fact]
        public void TheGroupNameAndTheEnablePairAreStored()
        {
            ChooseGroup(1);
            Get<TextBox>("txtGroupName").Text = "FRIES";
            Get<RadioButton>("rbGroupEnabled").Checked = true;
            Raise("rbGroupEnable_Click");

            Assert.Equal("FRIES", new string((sbyte*)(Groups + 39 + 28)));
            Assert.Equal(1, Groups[5]);
            Assert.Equal("FRIES", GroupList.Rows[1].Cells[1].Value);
            Assert.True(GroupList.Rows[1].DefaultCellStyle.Font.Bold);
        }

        [Fact]
        public void TheCheckBoxTogglesMembershipOfEnabledProductsOnly()
        {
            Call("dgvMenuGroupProducts_CellClick", Members, new DataGridViewCellEventArgs(1, 2));
            Call("dgvMenuGroupProducts_CellClick", Members, new DataGridViewCellEventArgs(1, 1));
            Call("dgvMenuGroupProducts_CellClick", Members, new DataGridViewCellEventArgs(1, 3));

            Assert.Equal(0x06, Product(2)[665]);
            Assert.Equal(0x02, Product(1)[665]);
            Assert.Equal(0x00, Product(3)[665]);
            Assert.Equal(true, Members.Rows[2].Cells[1].Value);
        }

        [Fact]
        public void TheGroupLanguageSwitchesTheNames()
        {
            Get<ComboBox>("cbGroupLanguage").SelectedIndex = 1;
            Assert.Equal("BURGER-DE", GroupList.Rows[0].Cells[1].Value);
            Assert.Equal("", Members.Rows[0].Cells[2].Value);
        }

        [Fact]
        public void ALaneChoiceIsStoredAndShownAgain()
        {
            Raise("msiLanes_Click");
            Assert.Equal("BURGERS", Get<ComboBox>("lanegroup").SelectedItem);
            Assert.Equal(new[] { "CHEESE", "WINGS" }, Lane(3));
            Get<ComboBox>("lane3").SelectedIndex = 1;
            Commit("lane_SelectionChangeCommitted", Get<ComboBox>("lane3"));
            Assert.Equal(4, Menu[420834 + 24 + 2]);

            Raise("msiGroups_Click");
            Raise("msiLanes_Click");
            Assert.Equal("WINGS", Get<ComboBox>("lane3").SelectedItem);
        }

        [Fact]
        public void AllRecipeListsEveryEnabledProductAndStoresInTheFirstBlock()
        {
            Raise("msiLanes_Click");
            Get<ComboBox>("lanegroup").SelectedIndex = 2;
            Commit("lanegroup_SelectionChangeCommitted", Get<ComboBox>("lanegroup"));
            Assert.Equal(new[] { "CHEESE", "CHIPS", "WINGS" }, Lane(12));

            Get<ComboBox>("lane12").SelectedIndex = 1;
            Commit("lane_SelectionChangeCommitted", Get<ComboBox>("lane12"));
            Assert.Equal(3, Menu[420834 + 11]);
        }

        [Fact]
        public void ADisabledMemberIsLeftOutOfTheLanesSoAChoiceStoresTheProductShown()
        {
            Raise("msiLanes_Click");
            Get<ComboBox>("lane1").SelectedIndex = 1;
            Commit("lane_SelectionChangeCommitted", Get<ComboBox>("lane1"));

            Assert.Equal(4, Menu[420834 + 24]);
            Assert.Equal("WINGS", Get<ComboBox>("lane1").SelectedItem);
        }

        [Fact]
        public void TheLaneLanguageSwitchesTheNamesInTheLanes()
        {
            SetName(0, 3, "KAESE");
            Raise("msiLanes_Click");
            Get<ComboBox>("languageselection").SelectedIndex = 3;
            Commit("languageselection_SelectionChangeCommitted", Get<ComboBox>("languageselection"));
            Assert.Equal("KAESE", Lane(5)[0]);
            Assert.Equal(3, Get<ComboBox>("languageselection").SelectedIndex);
        }
    }
}
