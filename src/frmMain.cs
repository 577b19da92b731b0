/*
 * Edits a product menu and a group table that live in two native memory blocks, reached through
 * Menus.JC6Menus_getProductsMenu and Menus.JC6Menus_getProductGroups, and keeps the form's grids
 * and twelve lane lists in step with them. Products are 40 records 694 bytes apart. The group
 * block holds a group count, one enable byte per group and 28-byte names for each language. Edits
 * write straight into the blocks: time entries, group membership and lane choices. setGroupsView,
 * loadSelectedGroup and loadGroupAndProductNames read the blocks back into the controls. Saving
 * fills empty product names, requires every all-recipe lane byte to be set, then writes both
 * blocks back to back into one file; opening copies such a file into the blocks, and a new menu
 * zeroes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DorneVex
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Builds the controls, then starts with the empty default menu; passing false means no
        /// save prompt appears at start-up.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            newMenuFile(false);
        }

        /// <summary>
        /// Checks the time in dtpSCTimeInput and, if it is valid, writes it into the current
        /// product record and into the text box named by the picker's Tag. Returns whether the
        /// value was accepted. The Tag selects one of three shake fields or one of twelve
        /// cook-segment fields; a Tag that matches none of them changes nothing and returns true. A
        /// refused value shows a warning and leaves memory as it was.
        /// </summary>
        private unsafe bool readTimeInput()
        {
            Int32 seconds;
            bool updated = true;
            int earlierTime = 0;

            // ptr points 352 bytes into the record of currentProduct, with records 694 bytes
            // apart, so every offset below addresses that product only.
            byte* ptr = (byte*)Menus.JC6Menus_getProductsMenu() + currentProduct * 694 + 352;// Menu Jump + BookmarkProduct index + Offset ( Products in Library )
            seconds = Utility.Utility_getTimeSeconds(dtpSCTimeInput.Value);
            string display = Utility.Utility_getTimeString(dtpSCTimeInput.Value);
            // Times are held as 16-bit second counts. In the shake checks below, a shake time of
            // zero counts as unset wherever the code tests for zero.
            ushort* maxCookTime = (ushort*)(ptr + 586);
            ushort* shake1Time = (ushort*)(ptr + 670);
            ushort* shake2Time = (ushort*)(ptr + 676);
            ushort* shake3Time = (ushort*)(ptr + 682);

            // Shake 1 must be under the cook time, and under shake 2 and shake 3 unless they are
            // zero. Example: cook 600, shake 2 = 300, shake 3 = 0. Then 200 is accepted; 350 is
            // refused with the longer message because shake 2 is set.
            if (object.Equals(dtpSCTimeInput.Tag, txtSCShake1Time))
            {
                if (seconds < *maxCookTime && (*shake2Time > seconds || 0 == *shake2Time) && (*shake3Time > seconds || 0 == *shake3Time))
                {
                    updated = true;
                }
                else
                {
                    updated = false;
                }
                if (updated)
                {

                    txtSCShake1Time.Text = display;
                    *shake1Time = (UInt16)seconds;
                }
                else if (*shake2Time == 0 && *shake3Time == 0)
                {
                    MessageBox.Show("Value is out of valid range! Value must be less than cook time", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    MessageBox.Show("Value is out of valid range! Value must be less than cook time\nand less than shake 2 and shake3 times", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else if (object.Equals(dtpSCTimeInput.Tag, txtSCShake2Time))
            {
                // Shake 2 must lie between shake 1 and the cook time, and under shake 3 unless
                // shake 3 is zero. Shake 1 has no zero exemption, so with shake 1 at zero the
                // lower bound is simply "greater than zero".
                if (seconds < *maxCookTime && (*shake3Time > seconds || 0 == *shake3Time) && *shake1Time < seconds)
                {
                    updated = true;
                }
                else
                {
                    updated = false;
                }
                if (updated)
                {

                    txtSCShake2Time.Text = display;
                    *shake2Time = (UInt16)seconds;
                }
                else if (*shake3Time == 0)
                {
                    MessageBox.Show("Value is out of valid range! Value must be less than cook time", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    MessageBox.Show("Value is out of valid range! Value must be less than cook time, less than shake 3 time and greater than shake1 time", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else if (object.Equals(dtpSCTimeInput.Tag, txtSCShake3Time))
            {
                // Shake 3 has no later neighbour. It must exceed both shake 1 and shake 2 and stay
                // under the cook time, and zero shakes are compared as plain values here.
                if (seconds < *maxCookTime && seconds > *shake2Time && seconds > *shake1Time)
                {
                    updated = true;
                }
                else
                {
                    updated = false;
                }
                if (updated)
                {

                    txtSCShake3Time.Text = display;
                    *shake3Time = (UInt16)seconds;
                }
                else
                {
                    MessageBox.Show("Value is out of valid range! Value must be less than cook time and greater than shake1 and shake2 times", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                // Searches the twelve cook-segment text boxes for the one the picker edits; only
                // that segment j is checked and written.
                int j = 0;

                do
                {
                    if (object.Equals(dtpSCTimeInput.Tag, txtSCCookTime[j]))
                    {
                        int evenSegments = 0;
                        int oddSegments = 0;
                        int pairedSegments = 0;
                        // Sums segments 0 to j-1 two at a time, reading segment k at 592 + 6k and
                        // segment k+1 at 598 + 6k. pairs is the number of pairs and pairedSegments
                        // is the number of segments already added. Example for j = 5: pairs = 2, so
                        // segments 0 to 3 are summed and pairedSegments = 4.
                        if (2 <= j)
                        {
                            byte* oddSegment = ptr + 598;
                            uint pairs = (uint)((j - 2 >> 1) + 1);
                            pairedSegments = (Int32)(pairs << 1);
                            do
                            {
                                evenSegments = *(ushort*)(oddSegment - 6) + evenSegments;
                                oddSegments = *(ushort*)oddSegment + oddSegments;
                                oddSegment = oddSegment + 0xC;
                                pairs--;
                            }
                            while (pairs > 0);
                        }
                        // When j is odd, one earlier segment remains unpaired; this adds segment
                        // pairedSegments. For j = 5 that is segment 4, and for j = 1 it is segment
                        // 0. For j = 0 nothing is added.
                        if (pairedSegments < j)
                        {
                            earlierTime = *(ushort*)(ptr + pairedSegments * 6 + 592) + earlierTime;
                        }
                        earlierTime = oddSegments + evenSegments + earlierTime;
                        // The new value is checked only against the segments before it: their sum
                        // plus the new value must not exceed maxCookTime. Example: segments 0–2
                        // hold 100, 200 and 50, and the cook time is 600. Editing segment 3 gives
                        // earlierTime 350, so 250 is accepted and 251 is refused. Segments after j
                        // are not counted.
                        if (earlierTime <= *maxCookTime && *maxCookTime >= (earlierTime + seconds))
                        {

                            // A single segment is also limited to 0–3600 seconds. This is tested
                            // only after the total fits, so a value that breaks both limits gets
                            // the total message.
                            if (seconds >= 0 && seconds <= 3600)
                            {
                                updated = true;
                            }
                            else
                            {
                                updated = false;
                            }

                            if (updated)
                            {

                                txtSCCookTime[j].Text = display;

                                *(ushort*)(ptr + j * 6 + 592) = (UInt16)seconds;
                            }
                            else
                            {
                                MessageBox.Show("Value is out of valid range! Valid range is from " + Utility.Utility_getTimeString(0) + " to " + Utility.Utility_getTimeString(3600), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        else
                        {
                            updated = false;
                            MessageBox.Show("Value is out of valid range! Addition of Segmented cook times should be less than or equal to Total Cook Time", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        // Setting j to 12 ends the search after the match; the j++ below makes it
                        // 13 and the while test exits.
                        j = 12;//end loop

                    }

                    j++;
                }
                while (j < 12);

            }

            GC.KeepAlive(this);

            // updated is also true when the Tag matched no field.
            return updated;
        }

        /// <summary>
        /// Starts a new menu. It goes ahead on No, or on Yes only if every group has a name and the
        /// save succeeds. Cancel, or a failed save, leaves the current menu untouched. The start
        /// asks nothing.
        /// </summary>
        private void newMenuFile(bool ask = true)
        {
            string title;

            // With ask false the prompt is skipped and the result is treated as No.
            DialogResult dialogResult = ask ? MessageBox.Show("Save menu file?", "Save...", MessageBoxButtons.YesNoCancel) : DialogResult.No;

            // On Yes the group-name check runs first, so no save is tried while a group name is
            // empty.
            if (dialogResult == DialogResult.No || (dialogResult == DialogResult.Yes && !this.isAnyGroupNameEmpty() && this.saveMenuFile()))
            {


                this.loadDefaultMenu();
                // Clearing menuFileName makes the next saveMenuFile call go through
                // saveAsNewMenuFile and its file dialog.
                this.menuFileName = "";

                currentInputLanguage = 0;
                cbInputLanguage.SelectedIndex = 0;
                languageselection.SelectedIndex = currentInputLanguage;

                SCcurrentInputLanguage = 0;
                cbSCInputLanguage.SelectedIndex = 0;
                languageselection.SelectedIndex = SCcurrentInputLanguage;


                currentProduct = 0;
                this.dgvMenuItems.FirstDisplayedScrollingRowIndex = 0;
                this.loadProductNames();
                loadSelectedProduct();


                this.pnlMenuGroups.Visible = false;
                this.pnlSegmentedCook.Visible = false;
                this.pnlMenuProducts.Visible = true;

                // A new menu has no file name in the caption.
                title = "LANRILIN MenuSync" + " - ";
                this.Text = title;

            }
        }

        /// <summary>
        /// Fills empty product names, requires every all-recipe lane to hold a product, then writes
        /// to menuFileName, or asks for a name when it is empty. Returns false on an unset lane, a
        /// failed write or a cancelled Save As.
        /// </summary>
        private unsafe bool saveMenuFile()
        {
            uint j, k;
            int emptyNames = 0;
            Int32 namedLanguage = 0;
            byte* productsMenu = (byte*)Menus.JC6Menus_getProductsMenu();//Jump to Menu array

            //Bookmark products

            byte* productLibrary = productsMenu + 0x163;

            // Walks all 40 product records, starting 0x163 bytes in and 0x2B6 (694) bytes apart.
            // Only records whose byte 664 is 1 are processed. That byte sits 1019 bytes from the
            // block start, the enabled byte that loadSelectedGroup and SaveData test.
            k = 40u;

            do
            {
                if (productLibrary[664] == 1)
                {
                    int i = 0;
                    byte* name = productLibrary;

                    // Counts empty language names in emptyNames. namedLanguage ends up as the last
                    // language that has a name.
                    do
                    {
                        byte* nameEnd = name;
                        while (*nameEnd != 0)
                        {
                            nameEnd++;
                        }
                        if (nameEnd - name == 0)
                        {
                            emptyNames++;

                        }
                        else
                        {
                            namedLanguage = i;
                        }
                        i++;
                        name = name + 0x3A;

                    } while (i < 0xA);
                    // A product with no name in any of the ten 58-byte language slots has its flag
                    // cleared, so it drops out of the lane lists that test this byte.
                    if (emptyNames == 0xA)
                    {
                        productLibrary[664] = 0;
                    }
                    else if (emptyNames >= 1)
                    {
                        // Fills each empty language slot. If language 0 is empty, it is filled
                        // first from language namedLanguage. After that language 0 is non-empty, so
                        // the other empty slots receive a copy of language 0. Copies are limited to
                        // the 58-byte slot size.
                        byte* slot = productLibrary;
                        // Example: names only in languages 2 and 5 give namedLanguage 5. Slot 0
                        // gets language 5's name, then slots 1, 3, 4 and 6 to 9 get that same
                        // text, while slots 2 and 5 keep their own.
                        j = 0xAU;
                        do
                        {
                            byte* firstNameEnd = productLibrary;
                            while (*firstNameEnd != 0)
                            {
                                firstNameEnd++;
                            }
                            if (firstNameEnd - productLibrary == 0)
                            {
                                Utility.strcpy_s((sbyte*)slot, 0x3A, (sbyte*)(productLibrary + namedLanguage * 0x3A));
                            }
                            else
                            {
                                byte* slotEnd = slot;
                                while (*slotEnd != 0)
                                {
                                    slotEnd++;
                                }
                                if (slotEnd - slot == 0)
                                {
                                    Utility.strcpy_s((sbyte*)slot, 0x3A, (sbyte*)productLibrary);
                                }
                            }
                            slot = slot + 0x3A;
                            j--;

                        } while (j > 0);

                    }
                    // Reset so the next processed record counts from zero.
                    emptyNames = 0;
                    namedLanguage = 0;

                }

                productLibrary = productLibrary + 0x2B6;
                k--;

            } while (k > 0);

            this.loadAllLanes();

            // These twelve bytes are the all-recipe lane choices that SaveData writes at laneIndex
            // − 1 for lanes 1 to 12. Zero means no product was chosen, and saving is refused until
            // all twelve are set.
            if (productsMenu[420834] != 0 && productsMenu[420835] != 0 && productsMenu[420836] != 0 && productsMenu[420837] != 0 && productsMenu[420838] != 0 && productsMenu[420839] != 0 && productsMenu[420840] != 0 && productsMenu[420841] != 0 && productsMenu[420842] != 0 && productsMenu[420843] != 0 && productsMenu[420844] != 0 && productsMenu[420845] != 0)
            {
                // A known file name is overwritten in place. Otherwise saveAsNewMenuFile repeats
                // the name fill, which now finds no empty slots, and asks for a file.
                if (this.menuFileName.Length > 0)
                {
                    return this.writeMenuFile(this.menuFileName);
                }
                return this.saveAsNewMenuFile();
            }
            MessageBox.Show("Select Product In All Lanes ");
            return false;

        }

        /// <summary>
        /// Does the same name fill and lane check as saveMenuFile, then asks for a file name. It
        /// also refuses when isAnyGroupNameEmpty reports an empty group name. Only a successful
        /// write updates menuFileName and the caption, so a cancel or a failed write keeps the
        /// previous name.
        /// </summary>
        private unsafe bool saveAsNewMenuFile()
        {
            int emptyNames = 0;
            Int32 namedLanguage = 0;
            Int32 language;
            string title;
            byte* productsMenu = (byte*)Menus.JC6Menus_getProductsMenu();
            bool saved = false;

            //Bookmark products

            byte* productLibrary = productsMenu + 0x163;
            uint productsLeft;
            // emptyNames and namedLanguage are per record; they are reset at the end of each
            // processed record.
            for (productsLeft = 40U; productsLeft > 0U; productsLeft--)
            {
                if (productLibrary[664] == 1)
                {
                    byte* name = productLibrary;
                    for (language = 0; language < 10; language++)
                    {
                        byte* nameEnd = name;

                        while (*nameEnd != 0)
                        {
                            nameEnd++;
                        }

                        if (nameEnd - name == 0)
                        {
                            ++emptyNames;
                        }
                        else
                        {
                            namedLanguage = language;
                        }


                        name = name + 0x3A;
                    }
                    if (emptyNames == 10)
                    {
                        productLibrary[664] = 0;
                    }
                    else if (emptyNames >= 1)
                    {
                        byte* slot = productLibrary;
                        uint slotsLeft = 10U;
                        while (slotsLeft > 0U)
                        {
                            byte* firstNameEnd = productLibrary;
                            while (*firstNameEnd != 0)
                            {
                                firstNameEnd++;
                            }

                            if (firstNameEnd - productLibrary == 0)
                            {
                                Utility.strcpy_s((sbyte*)slot, 0x3A, (sbyte*)(productLibrary + namedLanguage * 0x3A));
                            }
                            else
                            {
                                byte* slotEnd = slot;
                                while (*slotEnd != 0)
                                {
                                    slotEnd++;
                                }

                                if (slotEnd - slot == 0)
                                {
                                    Utility.strcpy_s((sbyte*)slot, 0x3A, (sbyte*)productLibrary);
                                }
                            }
                            slot = slot + 0x3A;
                            --slotsLeft;
                        }
                    }
                    emptyNames = 0;
                    namedLanguage = 0;
                }


                productLibrary = productLibrary + 0x2B6;
            }



            loadAllLanes();

            if (productsMenu[420834] != 0 && productsMenu[420835] != 0 && productsMenu[420836] != 0 && productsMenu[420837] != 0 && productsMenu[420838] != 0 && productsMenu[420839] != 0 && productsMenu[420840] != 0 && productsMenu[420841] != 0 && productsMenu[420842] != 0 && productsMenu[420843] != 0 && productsMenu[420844] != 0 && productsMenu[420845] != 0)
            {
                if (!isAnyGroupNameEmpty() && dlgSaveFile.ShowDialog() == DialogResult.OK)
                {
                    string fileName = dlgSaveFile.FileName;
                    if (writeMenuFile(fileName))
                    {
                        menuFileName = fileName;
                        saved = true;
                        title = "LANRILIN MenuSync" + " - ";
                        // The caption shows the text after the last backslash; with no backslash
                        // LastIndexOf gives -1 and the whole name is used.
                        title += menuFileName.Substring(menuFileName.LastIndexOf('\\') + 1);
                        Text = title;
                    }
                }
            }
            else
            {
                MessageBox.Show("Select Product In All Lanes ");
            }
            return saved;
        }

        /// <summary>
        /// Offers to save the current menu, then opens a menu file chosen in a dialog. Returns true
        /// only when a file was read. Cancelling the prompt or the dialog changes nothing; a file
        /// that fails to load leaves the empty default menu with no file name.
        /// </summary>
        private bool openMenuFile()
        {
            string text;
            string src;
            bool result = false;

            DialogResult dialogResult = MessageBox.Show("Save menu file?", "Save...", MessageBoxButtons.YesNoCancel);
            // The open dialog appears only after the prompt is answered No or the save succeeds.
            if ((dialogResult == DialogResult.No || (dialogResult == DialogResult.Yes && this.saveMenuFile())) && dlgOpenFile.ShowDialog() == DialogResult.OK)
            {
                src = dlgOpenFile.FileName;
                text = "LANRILIN MenuSync" + " - ";
                if (readMenuFile(src))
                {
                    this.menuFileName = src;
                    result = true;
                    text += this.menuFileName.Substring(src.LastIndexOf('\\') + 1);
                }
                else
                {
                    // readMenuFile copies nothing when it refuses a file, so the default menu is
                    // loaded to leave the blocks in a known state.
                    this.menuFileName = "";   //Load NEW menu 
                    this.loadDefaultMenu();

                }
                // After a failed read the caption holds only the prefix.
                this.Text = text;

                // The UI reset matches newMenuFile, with loadLanesPage added at the end.
                currentInputLanguage = 0;
                cbInputLanguage.SelectedIndex = 0;
                languageselection.SelectedIndex = currentInputLanguage;

                SCcurrentInputLanguage = 0;
                cbSCInputLanguage.SelectedIndex = 0;
                languageselection.SelectedIndex = SCcurrentInputLanguage;


                this.currentProduct = 0;
                this.dgvMenuItems.FirstDisplayedScrollingRowIndex = 0;
                this.loadProductNames();
                this.loadSelectedProduct();
                this.loadLanesPage();


                this.pnlMenuGroups.Visible = false;
                this.pnlSegmentedCook.Visible = false;
                this.pnlMenuProducts.Visible = true;

            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// GROUPS_SIZE covers the group data up to GROUP_NAMES_OFFSET plus one name area for each
        /// of ten languages. Together the two sizes fix the exact file length.
        /// </summary>
        private const int MENU_SIZE = MENU_LANES_OFFSET + LANE_ITEMS_COUNT;
        private const int GROUPS_SIZE = GROUP_NAMES_OFFSET + 10 * GROUP_NAMES_LANGUAGE_SIZE;

        /// <summary>
        /// A menu file is the menu block followed by the groups block. A file that cannot be read
        /// or has another length is refused and memory is left as it was.
        /// </summary>
        private unsafe bool readMenuFile(string fileName)
        {
            byte[] data;
            try
            {
                // Only IO and access errors become false; other exceptions from File.ReadAllBytes,
                // such as one for an invalid path, propagate to the caller.
                data = File.ReadAllBytes(fileName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            if (data.Length != MENU_SIZE + GROUPS_SIZE)
            {
                return false;
            }
            // Both copies happen only after the length check, so a refused file never leaves one
            // block updated and the other unchanged. setGroupsView then rebuilds the group grids
            // from the new data.
            Marshal.Copy(data, 0, (IntPtr)Menus.JC6Menus_getProductsMenu(), MENU_SIZE);
            Marshal.Copy(data, MENU_SIZE, (IntPtr)Menus.JC6Menus_getProductGroups(), GROUPS_SIZE);
            setGroupsView();
            return true;
        }

        private unsafe bool writeMenuFile(string fileName)
        {
            // Both blocks are copied into one buffer first, so a single File.WriteAllBytes call
            // writes the layout that readMenuFile expects and replaces any existing file.
            byte[] data = new byte[MENU_SIZE + GROUPS_SIZE];
            Marshal.Copy((IntPtr)Menus.JC6Menus_getProductsMenu(), data, 0, MENU_SIZE);
            Marshal.Copy((IntPtr)Menus.JC6Menus_getProductGroups(), data, MENU_SIZE, GROUPS_SIZE);
            try
            {
                File.WriteAllBytes(fileName, data);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                MessageBox.Show("Can not write menu file!\n" + e.Message, "Warning...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The empty menu: both blocks zeroed, then the default lanes.
        /// </summary>
        private unsafe void loadDefaultMenu()
        {
            // Fresh zero arrays of the block sizes clear both blocks. setGroupsView runs last, so
            // the grids show the cleared data and the default lanes.
            Marshal.Copy(new byte[MENU_SIZE], 0, (IntPtr)Menus.JC6Menus_getProductsMenu(), MENU_SIZE);
            Marshal.Copy(new byte[GROUPS_SIZE], 0, (IntPtr)Menus.JC6Menus_getProductGroups(), GROUPS_SIZE);
            loadDefaultLaneData();
            setGroupsView();
        }

        /// <summary>
        /// Rebuilds the product grid and the group list from memory in the current input language.
        /// lanegroup gets each group name and then "ALL RECIPE", so that entry's index equals the
        /// group count, which is how SaveData recognizes it. If any group exists, the first is
        /// selected and loaded; otherwise the group editor is disabled.
        /// </summary>
        private unsafe void setGroupsView()
        {
            cbGroupLanguage.SelectedIndex = currentInputLanguage;
            // Names start at byte 355 of each record (352 + 3), with language L at L × 58; the
            // grid needs at least 40 rows.
            byte* productsMenu = (byte*)Menus.JC6Menus_getProductsMenu() + 352;
            int row = 0;

            do
            {
                dgvMenuGroupProducts.Rows[row].DefaultCellStyle.BackColor = SystemColors.Window;
                dgvMenuGroupProducts.Rows[row].Cells[0].Value = Convert.ToString(row + 1);
                dgvMenuGroupProducts.Rows[row].Cells[1].Value = false;
                var name = Utility.Utility_convertUtf8ToUnicode((sbyte*)(productsMenu + currentInputLanguage * 0x3A + 0x3));
                dgvMenuGroupProducts.Rows[row].Cells[2].Value = name;

                if (productsMenu[667] == 0)
                {
                    dgvMenuGroupProducts.Rows[row].DefaultCellStyle.BackColor = SystemColors.Window;
                }
                row += 1;
                productsMenu = productsMenu + 0x2B6;

            } while (row < 40);



            // Byte 2 of the group block is the group count.
            byte* productGroups = (byte*)Menus.JC6Menus_getProductGroups();

            //Fix Groups 

            if (productGroups[2] >= 8)
            {
                // Counts of 8 or more are reset to zero in memory, so at most 7 groups are listed
                // and the group index stays within the 8 name slots per language.
                productGroups[2] = 0;
            }

            dgvMenuGroups.Rows.Clear();
            if (0 < productGroups[2])
            {
                this.dgvMenuGroups.Rows.Add(productGroups[2]);
            }

            this.lanegroup.Items.Clear();
            int group = 0;
            if (0 < productGroups[2])
            {
                do
                {
                    this.dgvMenuGroups.Rows[group].Cells[0].Value = Convert.ToString((group + 1));
                    // Group names are 28-byte (0x1C) slots, 8 per language, starting at byte 0x27.
                    // Example: language 1, group 2 is at 0x27 + (8 + 2) × 28 = 319.
                    string text = Utility.Utility_convertUtf8ToUnicode((sbyte*)(productGroups + (this.currentInputLanguage * 8 + group) * 0x1C + 0x27));

                    this.dgvMenuGroups.Rows[group].Cells[1].Value = text;

                    this.dgvMenuGroups.Rows[group].DefaultCellStyle.Font = this.dgvMenuGroups.Font;

                    object[] items = new object[]
                    {
                text
                    };
                    this.lanegroup.Items.AddRange(items);
                    group++;


                }

                while (group < productGroups[2]);


            }

            // Appended after the group names, so its index is the group count.
            this.lanegroup.Items.Add("ALL RECIPE");

            // currentGroup returns to 0 on every rebuild.
            this.currentGroup = 0;
            if (productGroups[2] > 0)
            {
                this.dgvMenuGroups.Rows[0].Selected = true;
                this.loadSelectedGroup();
                this.lblGroupName.Enabled = true;
                this.txtGroupName.Enabled = true;
                this.pnlGroupEnable.Enabled = true;
            }
            else
            {
                this.lblGroupName.Enabled = false;
                this.txtGroupName.Enabled = false;
                this.pnlGroupEnable.Enabled = false;
                this.rbGroupDisabled.Checked = true;
                this.txtGroupName.Text = "";
            }

            GC.KeepAlive(this);
        }



        /// <summary>
        /// Refreshes group and product names after the input language changes, without touching
        /// selections, check marks or row counts. It expects dgvMenuGroups to already have one row
        /// per group. lanegroup is refilled with the group names only.
        /// </summary>
        private unsafe void loadGroupAndProductNames()
        {
            int rowIndex;
            byte* productGroups = (byte*)Menus.JC6Menus_getProductGroups();
            this.lanegroup.Items.Clear();
            int group = 0;
            if (0 < productGroups[2])
            {
                do
                {
                    string text = Utility.Utility_convertUtf8ToUnicode((sbyte*)(productGroups + (this.currentInputLanguage * 8 + group) * 0x1C + 0x27));
                    this.dgvMenuGroups.Rows[group].Cells[1].Value = text;
                    object[] items = new object[]
                    {
                text
                    };
                    this.lanegroup.Items.AddRange(items);
                    group++;
                }
                while (group < productGroups[2]);
            }
            byte* productsMenu = (byte*)Menus.JC6Menus_getProductsMenu();
            rowIndex = 0;
            int i = 0;
            // The loop steps 694 bytes per record; 27760 is 40 × 694, so all 40 rows are updated.
            do
            {
                string text2 = Utility.Utility_convertUtf8ToUnicode((sbyte*)(productsMenu + (this.currentInputLanguage * 0x3A + i) + 0x163));
                this.dgvMenuGroupProducts.Rows[rowIndex].Cells[2].Value = text2;
                rowIndex++;
                i += 694;
            }
            while (i < 27760);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the current group's name and enabled state and rebuilds the twelve lane lists.
        /// When lanegroup shows a group, enabled groups are drawn in bold, members of currentGroup
        /// are checked, and the lanes list its enabled members. When it shows "ALL RECIPE", the
        /// lanes list every enabled product.
        /// </summary>
        private unsafe void loadSelectedGroup()
        {
            int groupBit;
            byte* productGroups = (byte*)Menus.JC6Menus_getProductGroups();
            string text = Utility.Utility_convertUtf8ToUnicode((sbyte*)(productGroups + (this.currentInputLanguage * 8 + this.currentGroup) * 0x1C + 0x27));

            //Group name

            if (3 == this.currentInputLanguage)
            {
                // The name box allows 9 characters for input language 3 and 10 for all other
                // languages.
                txtGroupName.MaxLength = 9;
            }
            else
            {
                txtGroupName.MaxLength = 10;
            }
            this.txtGroupName.Text = text;
            // Enable flags are one byte per group, starting at byte 4 of the group block; 1 means
            // enabled.
            if (1 == productGroups[this.currentGroup + 4])
            {
                rbGroupEnabled.Checked = true;
            }
            else
            {
                rbGroupDisabled.Checked = true;
            }

            // This branch is also taken when lanegroup has no selected item.
            if (this.lanegroup.SelectedItem != (object)"ALL RECIPE")
            {
                dgvMenuGroups.Rows[this.currentGroup].Cells[1].Value = text;


                // The bold font is created once and cached in boldGroupFont for later calls.
                Font boldFont = boldGroupFont ?? (boldGroupFont = new Font(this.dgvMenuGroups.Font, FontStyle.Bold));

                int rowIndex = 0;
                if (0 < productGroups[2])
                {
                    byte* productGroupsPtr = productGroups + 4;
                    do
                    {
                        if (1 == productGroupsPtr[rowIndex])
                        {
                            this.dgvMenuGroups.Rows[rowIndex].DefaultCellStyle.Font = boldFont;
                        }
                        else
                        {
                            this.dgvMenuGroups.Rows[rowIndex].DefaultCellStyle.Font = this.dgvMenuGroups.Font;
                        }
                        rowIndex++;
                    }
                    while (rowIndex < productGroups[2]);
                }

                //Getting Bit value from cmgroup
                groupBit = 1 << (this.currentGroup + 1);


                byte* productsMenu = (byte*)Menus.JC6Menus_getProductsMenu();
                this.lanesclear();

                // Group g uses bit g + 1 of the membership byte: group 0 tests 0x02 and group 6
                // tests 0x80. Bit 0 is not used here.
                int cIndex = 0;
                int j = 0;
                // Each record's membership byte is 1017 bytes from the block start and its enabled
                // byte is at 1019, so productLibrary2[j] and [j + 2] read them for the record j
                // bytes in.
                byte* productLibrary2 = productsMenu + 1017;

                do
                {
                    // Every enabled member product is added to all 12 lanes in the same order.
                    // SaveData counts them in this same order to map a list index back to a product.
                    if ((productLibrary2[j] & groupBit) == groupBit && productLibrary2[j + 2] != 0)
                    {

                        string text2;


                        this.dgvMenuGroupProducts.Rows[cIndex].Cells[1].Value = true;
                        text2 = Utility.Utility_convertUtf8ToUnicode((sbyte*)(productsMenu + (this.currentInputLanguage * 0x3A + j) + 0x163));
                        object[] items13 = new object[]
                           {
                              text2
                           };
                        this.lane1.Items.AddRange(items13);

                        object[] items = new object[]
                         {
                             text2
                         };
                        this.lane2.Items.AddRange(items);

                        object[] items2 = new object[]
                        {
                             text2
                         };
                        this.lane3.Items.AddRange(items2);

                        object[] items3 = new object[]
                        {
                            text2
                         };
                        this.lane4.Items.AddRange(items3);

                        object[] items4 = new object[]
                        {
                            text2
                        };
                        this.lane5.Items.AddRange(items4);

                        object[] items5 = new object[]
                        {
                             text2
                         };
                        this.lane6.Items.AddRange(items5);

                        object[] items6 = new object[]
                        {
                            text2
                         };
                        this.lane7.Items.AddRange(items6);

                        object[] items7 = new object[]
                        {
                            text2
                        };
                        this.lane8.Items.AddRange(items7);

                        object[] items8 = new object[]
                        {
                            text2
                        };
                        this.lane9.Items.AddRange(items8);

                        object[] items9 = new object[]
                        {
                             text2
                        };
                        this.lane10.Items.AddRange(items9);

                        object[] items10 = new object[]
                        {
                            text2
                         };
                        this.lane11.Items.AddRange(items10);

                        object[] items11 = new object[]
                        {
                            text2
                        };
                        this.lane12.Items.AddRange(items11);

                    }
                    else
                    {
                        // A disabled member is still shown checked but is left out of the lanes.
                        this.dgvMenuGroupProducts.Rows[cIndex].Cells[1].Value = (productLibrary2[j] & groupBit) == groupBit;
                    }
                    cIndex = cIndex + 1;
                    j += 694;

                }
                while (j < 27760);

            }
            else
            {
                // Every product whose enabled byte (355 + 664 = 1019) is set is checked and
                // listed; the check marks of the other rows are left as they were.
                if (lanegroup.SelectedItem == (object)"ALL RECIPE")
                {
                    this.lanesclear();
                    int i = 0;
                    int index = 0;
                    do
                    {
                        byte* productsMenu2 = (byte*)Menus.JC6Menus_getProductsMenu();
                        if (productsMenu2[index + 355 + 664] != 0)
                        {
                            string text2;
                            this.dgvMenuGroupProducts.Rows[i].Cells[1].Value = true;
                            text2 = Utility.Utility_convertUtf8ToUnicode((sbyte*)(productsMenu2 + (this.currentInputLanguage * 58 + index) + 355));
                            object[] items = new object[]
                            {
                                text2
                            };
                            this.lane1.Items.AddRange(items);
                            object[] items2 = new object[]
                            {
                             text2
                            };
                            this.lane2.Items.AddRange(items2);
                            object[] items3 = new object[]
                            {
                             text2
                            };
                            this.lane3.Items.AddRange(items3);
                            object[] items4 = new object[]
                            {
                             text2
                            };
                            this.lane4.Items.AddRange(items4);
                            object[] items5 = new object[]
                            {
                                                text2
                            };
                            this.lane5.Items.AddRange(items5);
                            object[] items6 = new object[]
                            {
                                text2
                            };
                            this.lane6.Items.AddRange(items6);
                            object[] items7 = new object[]
                            {
                                text2
                            };
                            this.lane7.Items.AddRange(items7);
                            object[] items8 = new object[]
                            {
                                text2
                            };
                            this.lane8.Items.AddRange(items8);
                            object[] items9 = new object[]
                            {
                                text2
                            };
                            this.lane9.Items.AddRange(items9);
                            object[] items10 = new object[]
                             {
                                 text2
                             };
                            this.lane10.Items.AddRange(items10);
                            object[] items11 = new object[]
                            {
                                text2
                            };
                            this.lane11.Items.AddRange(items11);
                            object[] items12 = new object[]
                            {
                                text2
                            };
                            this.lane12.Items.AddRange(items12);
                        }
                        i++;
                        index += 694;
                    }
                    while (index < 27760);
                }
            }

            GC.KeepAlive(this);
        }


        /// <summary>
        /// Toggles product index in currentGroup by flipping its group bit and the grid check mark
        /// together. Nothing changes for a disabled product or when no groups exist. Example:
        /// currentGroup 2 uses bit 0x08.
        /// </summary>
        private unsafe void groupProductClicked(int index)
        {
            int groupBit;
            byte* productGroups = (byte*)Menus.JC6Menus_getProductGroups();

            // ptr is the block start advanced by whole records, so ptr[1017] and ptr[1019] are
            // that product's membership and enabled bytes.
            byte* ptr = (byte*)Menus.JC6Menus_getProductsMenu() + (index * 0x2b6);

            if (ptr[1019] != 0 && productGroups[2] > 0)
            {
                groupBit = 1 << (this.currentGroup + 1);
                if (Convert.ToBoolean(this.dgvMenuGroupProducts.Rows[index].Cells[1].Value))
                {
                    this.dgvMenuGroupProducts.Rows[index].Cells[1].Value = false;
                    ptr[1017] = (byte)(ptr[1017] & ~groupBit);
                }
                else
                {
                    this.dgvMenuGroupProducts.Rows[index].Cells[1].Value = true;
                    ptr[1017] = (byte)(ptr[1017] | groupBit);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Empties all twelve lane lists so the loaders can refill them from scratch.
        /// </summary>
        private void lanesclear()
        {
            this.lane1.Items.Clear();
            this.lane2.Items.Clear();
            this.lane3.Items.Clear();
            this.lane4.Items.Clear();
            this.lane5.Items.Clear();
            this.lane6.Items.Clear();
            this.lane7.Items.Clear();
            this.lane8.Items.Clear();
            this.lane9.Items.Clear();
            this.lane10.Items.Clear();
            this.lane11.Items.Clear();
            this.lane12.Items.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Turns a lane list choice back into a product number and stores it in the lane table at
        /// byte 420834 of the products block. laneProductIndex counts only the products the list
        /// showed, in record order, so the same filters as loadSelectedGroup are applied. The
        /// stored value is the record number + 1, or 0 when the index matches no product.
        /// </summary>
        private unsafe void SaveData(int lanegroupIndex, int laneProductIndex, int laneIndex)
        {
            int listed = 0;
            int selectedIndex = 0;
            int laneOffset;
            byte* productGroups = (byte*)Menus.JC6Menus_getProductGroups();
            int groupBit = 1 << (lanegroupIndex + 1);
            byte* productsMenu = (byte*)Menus.JC6Menus_getProductsMenu();

            // A lanegroupIndex equal to the group count is the "ALL RECIPE" entry, which
            // setGroupsView appends after the groups.
            if (lanegroupIndex == productGroups[2])
            {
                // all recipes
                int product = 0;
                byte* productLibrary = productsMenu + 1019;
                do
                {
                    if (0U < productLibrary[0])
                    {
                        if (listed == laneProductIndex)
                        {
                            // Example: enabled records 0, 3 and 5 are list entries 0, 1 and 2, so
                            // laneProductIndex 1 selects record 3 and stores 4.
                            selectedIndex = product + 1;
                        }
                        listed++;
                    }
                    product++;

                    productLibrary += 0x2b6;

                } while (product < 40);

                // Lanes are numbered from 1, so lanes 1 to 12 fill table bytes 0 to 11, the bytes
                // saveMenuFile requires to be non-zero.
                laneOffset = laneIndex - 1;
            }
            else
            {
                // all other groups
                int product = 0;
                byte* productLibrary2 = productsMenu + 1019;
                do
                {
                    // productLibrary2[-2] is byte 1017, the membership byte, and [0] is the
                    // enabled byte, the same filter loadSelectedGroup applies.
                    if ((productLibrary2[-2] & groupBit) == groupBit && 0U < productLibrary2[0])
                    {
                        if (listed == laneProductIndex)
                        {
                            selectedIndex = product + 1;
                        }
                        listed++;
                    }
                    product++;
                    productLibrary2 = productLibrary2 + 0x2B6;
                } while (product < 40);
                // Group g, lane n goes to byte 24g + 23 + n: group 0 lane 1 is byte 24, and group
                // 1 lane 12 is byte 59.
                laneOffset = laneIndex + lanegroupIndex * 0x18 + 0x17;
            }


            // Stored as one byte; record numbers up to 40 fit.
            productsMenu[laneOffset + 420834] = (byte)selectedIndex;

            GC.KeepAlive(this);
        }
    }

}
