/*
 * Edits the product menu in native memory through raw byte offsets and drives the form's pages
 * around it. Lane methods work on a 192-byte lane table of 24-byte blocks. They fill empty lane
 * bytes with default products and map each stored product number to its index among the records
 * that pass a sold-flag and group-bit filter. A value box opens an overlaid editor through
 * editUserInput, and the editor's Leave handler commits it through readUserInput, while cached
 * list indices keep refills from writing back. Each method fetches the native pointers again, and
 * currentProduct, currentGroup and the language indices choose which record and name slot a read
 * or write touches.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DorneVex
{
    public partial class frmMain : Form
    {
        // layout of the native menu memory
        private const int MENU_PRODUCTS_OFFSET = 352;
        /// <summary>
        /// The menu holds PRODUCT_COUNT records of this many bytes, starting at
        /// MENU_PRODUCTS_OFFSET, so record n starts at 352 + n * 694; record 2 starts at byte 1740
        /// and the 40th ends at byte 28112.
        /// </summary>
        private const int PRODUCT_SIZE = 694;
        /// <summary>
        /// One byte whose bits mark the groups a product belongs to; lane group k tests bit 1
        /// &lt;&lt; k, so group 3 tests 8.
        /// </summary>
        private const int PRODUCT_GROUPS_OFFSET = 665;
        /// <summary>
        /// A nonzero byte here marks the product as sold; the lane lists count only records with
        /// this byte set.
        /// </summary>
        private const int PRODUCT_SOLD_OFFSET = 667;
        /// <summary>
        /// Three shake records of PRODUCT_SHAKE_SIZE bytes start at 672, 678 and 684, each with
        /// mode, name and tone at offsets 0, 1 and 2, so they end where the after-cook byte at 690
        /// begins.
        /// </summary>
        private const int PRODUCT_SHAKE_OFFSET = 672;
        private const int PRODUCT_SHAKE_SIZE = 6;
        private const int SHAKE_MODE_OFFSET = 0;
        private const int SHAKE_NAME_OFFSET = 1;
        private const int SHAKE_TONE_OFFSET = 2;
        private const int PRODUCT_AFTER_COOK_OFFSET = 690;
        private const int PRODUCT_COUNT = 40;
        /// <summary>
        /// Start of the lane table: LANE_ITEMS_COUNT bytes in blocks of LANE_GROUP_SIZE, each byte
        /// a 1-based product number or 0 for empty. Block 0 feeds the group one past
        /// number_of_lane_groups, and block k feeds lane group k.
        /// </summary>
        private const int MENU_LANES_OFFSET = 420834;
        private const int LANE_GROUP_SIZE = 24;
        private const int LANE_ITEMS_COUNT = 192;

        // layout of the native product group memory
        private const int GROUP_NAMES_OFFSET = 39;
        /// <summary>
        /// Each language owns this many bytes of group names, eight slots of GROUP_NAME_SIZE, so
        /// the slot for language L and group g sits at GROUP_NAMES_OFFSET + L * 224 + g * 28.
        /// </summary>
        private const int GROUP_NAMES_LANGUAGE_SIZE = 224;
        private const int GROUP_NAME_SIZE = 28;
        /// <summary>
        /// Product names start at byte 3 of each record, one PRODUCT_NAME_SIZE slot per language;
        /// language 1 of a record starts at record byte 61.
        /// </summary>
        private const int PRODUCT_NAMES_OFFSET = 3;
        private const int PRODUCT_NAME_SIZE = 58;

        /// <summary>
        /// Row of dgvMenuItems and index of the product record that the product pages read and
        /// write.
        /// </summary>
        private int currentProduct;
        /// <summary>
        /// 0-based group row; the lane group list also sets it, where it equals SelectLaneGroup -
        /// 1.
        /// </summary>
        private int currentGroup;
        /// <summary>
        /// 0-based language for product and group name slots, the name key filter and the group
        /// pages; the lanes page sets it from SelectLaneLanguage - 1.
        /// </summary>
        private int currentInputLanguage;
        /// <summary>
        /// Language used while pnlSegmentedCook is visible, read by loadProductNames and by the
        /// segmented name key filter.
        /// </summary>
        private int SCcurrentInputLanguage;
        /// <summary>
        /// 1-based index in lanegroup; 0 until a lane group is chosen.
        /// </summary>
        private int SelectLaneGroup;
        /// <summary>
        /// 1-based language of the lanes page; languageselection shows it at index
        /// SelectLaneLanguage - 1.
        /// </summary>
        private int SelectLaneLanguage = 1;
        private string menuFileName = "";
        /// <summary>
        /// Last text of txtNameInput that passed the length and character checks; a change that
        /// fails them is replaced by this text.
        /// </summary>
        private string nameOldValue;
        // List indices last shown or stored, so that a refill of a list writes nothing back.
        private int currentoption;
        private int SCcurrentmodeshake1, SCcurrentnameshake1, SCcurrenttoneshake1;
        private int SCcurrentmodeshake2, SCcurrentnameshake2, SCcurrenttoneshake2;
        private int SCcurrentmodeshake3, SCcurrentnameshake3, SCcurrenttoneshake3;
        // The font of the enabled groups' rows, made once for all of them.
        private System.Drawing.Font boldGroupFont;

        /// <summary>
        /// Load the lane group dropdowns 
        /// </summary>
        unsafe private void loadSelectionFeilds()

        {

            // Always true, so a lane list is set exactly when its product was found during the
            // filtered count.
            bool laneFound = true;

            int i;

            // laneInd counts the records that pass the filter while scanning; laneSel keeps the
            // count reached at the lane's own product, which is that product's place among them.
            int laneInd = 0;

            int laneSel = 0;

            // menu is the native product memory; every read and write below is a byte offset from
            // it.
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            int product;

            int groupProduct;

            byte* pItem;

            int itemNo;

            int groupSel;

            byte* currentItem;

            bool productFound;

            ProductGroups_Tag* pGroups = Menus.JC6Menus_getProductGroups();

            Byte lastlanegrp = pGroups->number_of_lane_groups;

            // A group past the last is clamped to number_of_lane_groups + 1, the value that reads
            // block 0 below; with 3 groups, 9 becomes 4.
            if (SelectLaneGroup > lastlanegrp)
            {
                SelectLaneGroup = lastlanegrp + 1;
            }

            // Bit of the chosen group in each product's group byte; group 2 gives 4.
            groupSel = 1 << SelectLaneGroup;

            pnlMenuProducts.Visible = false;
            pnllanes.Visible = true;
            pnlMenuGroups.Visible = false;
            pnlSegmentedCook.Visible = false;



            // With no group chosen, the lane lists are cleared before any selection is set.
            if (lanegroup.SelectedIndex == -1)
            {
                lanesclear();
            }
            // The lists are 0-based and the stored choices 1-based; a SelectLaneGroup of 0 sets
            // index -1, which leaves no group chosen.
            languageselection.SelectedIndex = Convert.ToInt32(SelectLaneLanguage) - 1;

            lanegroup.SelectedIndex = SelectLaneGroup - 1;

            // Walks the 24 bytes of the chosen block; only positions 1 to 12 have a list to set,
            // so bytes 13 to 24 are read but change nothing.
            for (i = 1; i <= LANE_GROUP_SIZE; i = i + 1)
            {
                   if (SelectLaneGroup <= 0)
                   {
                       break;
                   }

                   else if (SelectLaneGroup == (pGroups->number_of_lane_groups + 1))
                    {

                        // The group one past the last reads block 0 and filters by the sold flag
                        // alone.
                        product = menu[MENU_LANES_OFFSET + i - 1];

                        if (product != 0)// stop reading values in product setup memory when item no = 0
                        {
                            // Stored numbers are 1-based; number 1 means record 0.
                            product = product - 1;
                            if (menu[MENU_PRODUCTS_OFFSET + (product * PRODUCT_SIZE) + PRODUCT_SOLD_OFFSET] != 0)
                            {
                                productFound = false;
                                itemNo = 0;
                                pItem = menu + MENU_PRODUCTS_OFFSET;
                                // Counts sold records before this one to find its place. Example:
                                // records 2, 5 and 9 sold and lane byte 6, which is record 5:
                                // record 2 takes place 0, record 5 gives laneSel 1.
                                do
                                {
                                    if (pItem[PRODUCT_SOLD_OFFSET] != 0)
                                    {
                                        if (itemNo == product)
                                        {
                                            laneSel = laneInd;
                                            productFound = true;
                                        }
                                        laneInd = laneInd + 1;
                                    }
                                    itemNo = itemNo + 1;
                                    pItem = pItem + PRODUCT_SIZE;
                                }
                                while (itemNo < PRODUCT_COUNT);
                                // Reset so the next lane position counts from zero again.
                                laneInd = 0;
                            if (productFound == laneFound)
                                {
                                // Lane position i sets list lanei; positions past 12 fall through
                                // unchanged.
                                if (i == 1)
                                {
                                    lane1.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 2)
                                {
                                    lane2.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 3)
                                {
                                    lane3.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 4)
                                {
                                    lane4.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 5)
                                {
                                    lane5.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 6)
                                {
                                    lane6.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 7)
                                {
                                    lane7.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 8)
                                {
                                    lane8.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 9)
                                {
                                    lane9.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 10)
                                {
                                    lane10.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 11)
                                {
                                    lane11.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                                else if (i == 12)
                                {
                                    lane12.SelectedIndex = Convert.ToInt32(laneSel);
                                }
                            }
                        }
                    }
                        
                }
                else
                {
                        // Block SelectLaneGroup of the table; group 2 reads table bytes 48 to 71.
                        groupProduct = menu[MENU_LANES_OFFSET + (SelectLaneGroup * LANE_GROUP_SIZE) + i - 1];

                        if (groupProduct != 0)// stop reading values in product setup memory when item no = 0
                        {

                            groupProduct = groupProduct - 1;
                            currentItem = menu + MENU_PRODUCTS_OFFSET + (groupProduct * PRODUCT_SIZE);

                            // The lane's product is shown only when it is in the group and sold,
                            // the same test the count below applies, so laneSel is its place among
                            // the records passing that test.
                            if (((currentItem[PRODUCT_GROUPS_OFFSET] & groupSel) == groupSel) && (currentItem[PRODUCT_SOLD_OFFSET] != 0))
                            {

                                productFound = false;
                                itemNo = 0;
                                pItem = menu + MENU_PRODUCTS_OFFSET;
                                do
                                {
                                    if (((pItem[PRODUCT_GROUPS_OFFSET] & groupSel) == groupSel) && (pItem[PRODUCT_SOLD_OFFSET] != 0))
                                    {
                                        if (itemNo == groupProduct)
                                        {
                                            laneSel = laneInd;
                                            productFound = true;
                                        }
                                        laneInd = laneInd + 1;
                                    }
                                    itemNo = itemNo + 1;
                                    pItem = pItem + PRODUCT_SIZE;
                                }
                                while (itemNo < PRODUCT_COUNT);

                                laneInd = 0;
                                if (productFound == laneFound)
                                {
                                    if (i == 1)
                                    {
                                        lane1.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 2)
                                    {
                                        lane2.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 3)
                                    {
                                        lane3.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 4)
                                    {
                                        lane4.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 5)
                                    {
                                        lane5.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 6)
                                    {
                                        lane6.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 7)
                                    {
                                        lane7.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 8)
                                    {
                                        lane8.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 9)
                                    {
                                        lane9.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 10)
                                    {
                                        lane10.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 11)
                                    {
                                        lane11.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                    else if (i == 12)
                                    {
                                        lane12.SelectedIndex = Convert.ToInt32(laneSel);
                                    }
                                } 
                            }
                        }
                    }

                }
            
            GC.KeepAlive(this);//ensure neither menu or downloadmenu is garbage collect before pointers are used
        }

        /// <summary>
        /// Seeds the first twelve bytes of lane block 0 with the first three sold records, each
        /// record written to a pair of bytes among positions 0 to 5 and again to the pair six bytes
        /// later.
        /// </summary>
        unsafe private void loadDefaultLaneData()
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();
            Byte firstGrp;
            byte* pLnData;
            int itemNo = 0;
            byte* laneItems = menu + MENU_LANES_OFFSET;



            // pLnData points at the second byte of the current pair; the loop ends once three
            // pairs are filled, when it is six bytes past its start.
            pLnData = laneItems + 1;
            byte* pLnDataStart = laneItems + 1;
            while ((pLnData - pLnDataStart) < 6)
            {
                // Sold record itemNo goes in as number itemNo + 1: the first sold record fills
                // bytes 0, 1, 6 and 7, the second 2, 3, 8 and 9, the third 4, 5, 10 and 11.
                if (menu[MENU_PRODUCTS_OFFSET + (itemNo * PRODUCT_SIZE) + PRODUCT_SOLD_OFFSET] != 0)
                {
                   (*(pLnData - 1)) = (byte)(itemNo + 1);
                   (*(pLnData)) = (byte)(itemNo + 1);
                   (*(pLnData + 5)) = (byte)(itemNo + 1);
                   (*(pLnData + 6)) = (byte)(itemNo + 1);
                    pLnData = pLnData + 2;
                }
                // Reaching the last record with fewer than three pairs filled copies byte 0 over
                // bytes 2 to 5 and 8 to 11. Example: with record 4 the only sold one, bytes 0 to
                // 11 all hold 5.
                if (((pLnData - pLnDataStart) < 6) && (itemNo == PRODUCT_COUNT - 1))
                {
                    firstGrp = laneItems[0];
                    laneItems[2] = firstGrp;
                    laneItems[3] = firstGrp;
                    laneItems[4] = firstGrp;
                    laneItems[5] = firstGrp;
                    laneItems[8] = firstGrp;
                    laneItems[9] = firstGrp;
                    laneItems[10] = firstGrp;
                    laneItems[11] = firstGrp;
                }
                itemNo = itemNo + 1;
                // Keeps the scan within the 40 records when fewer than three are sold.
                if (itemNo >= PRODUCT_COUNT)
                {
                    break;
                }
            }
            GC.KeepAlive(this);//ensure neither menu or downloadmenu is garbage collect before pointers are used
        }

        /// <summary>
        /// Fills every empty byte of lane blocks 1 to number_of_lane_groups with a default product,
        /// and gives a group that has neither a lane product nor a member one sold record as a
        /// member.
        /// </summary>
        private unsafe void loadAllLanes()
        {
            
            int i;

            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();
            byte* laneItems = menu + MENU_LANES_OFFSET;
            int itemNo;
            int g;
            int blockEnd;
            int addedProduct;
            int prodInd;
            byte* pItem;
            int laneProduct;
            Byte firstProduct;
            int firstMember;
            int groupBit;
            byte* pLnData;

            ProductGroups_Tag* pGroups = Menus.JC6Menus_getProductGroups();
            Byte lastlanegrp = pGroups->number_of_lane_groups;

            for (i = 1; i <= lastlanegrp; i = i + 1)
            {
                // blockEnd is the exclusive end of group i's block. For i = 1 it is 48, giving
                // bytes 24..47. For i = 7 it is 192, the end of the table.
                blockEnd = (i + 1) * LANE_GROUP_SIZE;
                // Block 8 would start past the 192-byte table, so groups from 8 on are skipped:
                // for i = 8, blockEnd is 216.
                if (blockEnd >= LANE_ITEMS_COUNT + LANE_GROUP_SIZE)
                {
                    break;
                }
                    firstProduct = 0;
                    firstMember = 0;
                    addedProduct = 0;
                    // g starts at the block's first byte; the scan keeps the first byte holding a
                    // product number from 1 to 40, and setting g to LANE_ITEMS_COUNT ends it.
                    g = blockEnd - LANE_GROUP_SIZE;
                    if (g < blockEnd)
                    {
                        while (g < LANE_ITEMS_COUNT)
                        {
                            laneProduct = laneItems[g];
                            if ((laneProduct > 0) && (laneProduct <= PRODUCT_COUNT))
                            {
                                firstProduct = (byte)(laneProduct);
                                g = LANE_ITEMS_COUNT;
                            }
                            g = g + 1;
                            if (g >= blockEnd)
                            {
                                break;
                            }
                        }
                    }
                    // firstMember becomes the 1-based number of the first record with bit i set;
                    // setting itemNo to PRODUCT_COUNT ends the scan.
                    itemNo = 0;
                    groupBit = 1 << i;
                    do
                    {
                        pItem = menu + MENU_PRODUCTS_OFFSET + (itemNo * PRODUCT_SIZE);
                        if ((pItem[PRODUCT_GROUPS_OFFSET] & groupBit) != 0)
                        {
                            firstMember = itemNo + 1;
                            itemNo = PRODUCT_COUNT;
                        }
                        itemNo = itemNo + 1;
                    }
                    while (itemNo < PRODUCT_COUNT); 

                    // A group with neither takes the first record whose sold byte is exactly 1:
                    // that record gets bit i and becomes addedProduct. With no such record the
                    // block stays as it is.
                    if (firstProduct == 0 && firstMember == 0)
                    {
                            prodInd = 0;
                            do
                            {
                                pItem = menu + MENU_PRODUCTS_OFFSET + (prodInd * PRODUCT_SIZE);
                                if (pItem[PRODUCT_SOLD_OFFSET] == 1)
                                {
                                    addedProduct = prodInd + 1;
                                    pItem[PRODUCT_GROUPS_OFFSET] = (byte)(pItem[PRODUCT_GROUPS_OFFSET] | groupBit);
                                    prodInd = PRODUCT_COUNT;
                                }
                                prodInd = prodInd + 1;
                            }
                            while (prodInd < PRODUCT_COUNT);
                    }

                    if ((blockEnd - LANE_GROUP_SIZE) < blockEnd)
                    {
                        // Each zero byte of the block takes the first of firstProduct, firstMember
                        // and addedProduct that is a product number. Example: group 2 with number
                        // 7 in byte 50 puts 7 into every other empty byte from 48 to 71.
                        pLnData = laneItems + (blockEnd - LANE_GROUP_SIZE);

                        while ((pLnData - laneItems) < LANE_ITEMS_COUNT)//load default data
                        {
                            if (*(pLnData) == 0)
                            {
                                if (firstProduct >= 1 && (firstProduct <= PRODUCT_COUNT))
                                {
                                    (*pLnData) = firstProduct;
                                }
                                else if (firstMember >= 1 && (firstMember <= PRODUCT_COUNT))
                                {
                                    (*pLnData) = (byte)firstMember;
                                }
                                else if (addedProduct >= 1 && (addedProduct <= PRODUCT_COUNT))
                                {
                                    (*pLnData) = (byte)addedProduct;
                                }
                            }
                            pLnData = pLnData + 1;
                            if ((pLnData - laneItems) >= blockEnd)
                            {
                                break;
                            }
                        }
                    }
                    // Stops after the last group.
                    if (i >= lastlanegrp)
                    {
                        break;
                    }
            }

               
            GC.KeepAlive(this);//ensure neither menu or downloadmenu is garbage collect before pointers are used
        }

        /// <summary>
        /// Shows a warning and returns true at the first of the number_of_lane_groups group names,
        /// in the current language, whose first byte is 0; returns false when every name has text
        /// or there are no groups.
        /// </summary>
        private unsafe Boolean isAnyGroupNameEmpty()
        {
            int grpInd;
            ProductGroups_Tag* pGroups;
            int numberOfGroups;
            byte* pGrpName;
            byte* pNameEnd;
            bool result = false;

            pGroups = Menus.JC6Menus_getProductGroups();
            grpInd = 0;
            numberOfGroups = pGroups->number_of_lane_groups;

            if (grpInd < numberOfGroups)
            {
                // Name slot of group 0 in the current language; each step moves GROUP_NAME_SIZE
                // bytes to the next group.
                pGrpName = ((byte*)pGroups) + (currentInputLanguage * GROUP_NAMES_LANGUAGE_SIZE) + GROUP_NAMES_OFFSET;

                do
                {
                    // Measures the name up to its terminating zero; only a length of zero stops
                    // the save.
                    pNameEnd = pGrpName;

                    if (*pGrpName != 0)
                    { 
                        do
                        {
                            pNameEnd = pNameEnd + 1;
                        }
                        while (*pNameEnd != 0);
                    }
                    if ((pNameEnd - pGrpName) == 0)
                    {
                        string message = "Can not save file. Group " + Convert.ToString((grpInd + 1)) + " name is empty!";
                        String caption = "Warning...";
                        MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        result = true;
                        break;
                    }
                     
                    grpInd = grpInd + 1;
                    pGrpName = pGrpName + GROUP_NAME_SIZE;
                }
                while (grpInd < numberOfGroups);
            }

            GC.KeepAlive(this);

            return result;
        }

        private void msiExit_Click(object sender, EventArgs e)
        {
            // Application.Exit raises FormClosing, so the save prompt runs from that handler.
            Application.Exit();

            GC.KeepAlive(this);//ensure neither menu or downloadmenu is garbage collect before pointers are used
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Commits any editor still open on the visible page before closing; a refused value
            // cancels the close and leaves that editor open.
            if (pnlMenuProducts.Visible == true)
            {
                if (dtpTimeInput.Visible == true)
                {

                    if (readUserInput(dtpTimeInput) == false)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        dtpTimeInput.Visible = false;
                    }
                }

                if (nudDecimalInput.Visible == true)
                {

                    if (readUserInput(nudDecimalInput) == false)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        nudDecimalInput.Visible = false;
                    }
                }

                if (txtNameInput.Visible == true)
                {
                    if (readUserInput(txtNameInput) == false)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        txtNameInput.Visible = false;
                    }
                }
            }

            else if (pnlSegmentedCook.Visible == true)
            {

                if (dtpSCTimeInput.Visible == true)
                {

                    if (readUserInput(dtpSCTimeInput) == false)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        dtpSCTimeInput.Visible = false;
                    }
                }

                if (nudSCDecimalInput.Visible == true)
                {

                    if (readUserInput(nudSCDecimalInput) == false)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        nudSCDecimalInput.Visible = false;
                    }
                }
            }

            this.Refresh();
            // Yes saves and keeps the form open if saving fails, No closes without saving, and
            // Cancel keeps the form open.
            if (e.Cancel == false)
            {
                DialogResult result;
                string message;
                String caption;
                message = "Save menu file?";
                caption = "Save...";

                result = MessageBox.Show(message, caption, MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (result == DialogResult.Yes)
                {
                    if (saveMenuFile() == false)
                    {
                        e.Cancel = true;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        private void msiAbout_Click(object sender, EventArgs e)
        {
            frmAbout frmAbout = new frmAbout();
            frmAbout.ShowDialog();

            GC.KeepAlive(this);//ensure neither menu or downloadmenu is garbage collect before pointers are used
        }

        private void msiNew_Click(object sender, EventArgs e)
        {
            newMenuFile();
        }

        private void msiOpen_Click(object sender, EventArgs e)
        {
            openMenuFile();
        }

        /// <summary>
        /// save selected product
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void msiSave_Click(object sender, EventArgs e)
        {
            {
                saveMenuFile();
            }
        }

        private void msiSaveAs_Click(object sender, EventArgs e)
        {
            saveAsNewMenuFile();
        }

        private void rbAIFEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Radio changes are stored at once through readUserInput, which writes 1 or 0 at the
            // offset in the button's Tag. Checking the paired Disabled button unchecks this one,
            // so this handler also stores the 0.
            readUserInput(rbAIFEnabled);
        }

        private void rbProductEnabled_CheckedChanged(object sender, EventArgs e)
        {
            readUserInput(rbProductEnabled);
        }

        private void rbSegmentEnabled_CheckedChanged(object sender, EventArgs e)
        {
            readUserInput(rbSegmentEnabled);
        }

        private void btnImageList_Click(object sender, EventArgs e)
        {
            editImageList();
        }

        private void pbProductImage_Click(object sender, EventArgs e)
        {
            selectProductImage();
        }

        private void txtProductName_Click(object sender, EventArgs e)
        {
            // Each click opens the editor that fits the box; the box's Tag holds the field's byte
            // offset in the product record.
            editUserInput(txtProductName);
        }

        private void txtCookTemp_Click(object sender, EventArgs e)
        {
            editUserInput(txtCookTemp);
        }

        private void txtSCCookTemp1_Click(object sender, EventArgs e)
        {
            // txtSCCookTemp, txtSCCookTime and txtSCCookFlex are arrays, and handler n edits
            // element n - 1.
            editUserInput(txtSCCookTemp[0]);
        }

        private void txtSCCookTemp2_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[1]);
        }

        private void txtSCCookTemp3_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[2]);
        }

        private void txtSCCookTemp4_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[3]);
        }

        private void txtSCCookTemp5_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[4]);
        }

        private void txtSCCookTemp6_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[5]);
        }

        private void txtSCCookTemp7_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[6]);
        }

        private void txtSCCookTemp8_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[7]);
        }

        private void txtSCCookTemp9_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[8]);
        }

        private void txtSCCookTemp10_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[9]);
        }

        private void txtSCCookTemp11_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[10]);
        }

        private void txtSCCookTemp12_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTemp[11]);
        }

        private void txtCookTime_Click(object sender, EventArgs e)
        {
            editUserInput(txtCookTime);
        }

        private void txtSCMode1Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[0]);
        }

        private void txtSCMode2Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[1]);
        }

        private void txtSCMode3Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[2]);
        }

        private void txtSCMode4Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[3]);
        }

        private void txtSCMode5Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[4]);
        }

        private void txtSCMode6Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[5]);
        }

        private void txtSCMode7Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[6]);
        }

        private void txtSCMode8Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[7]);
        }

        private void txtSCMode9Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[8]);
        }

        private void txtSCMode10Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[9]);
        }

        private void txtSCMode11Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[10]);
        }

        private void txtSCMode12Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookTime[11]);
        }

        private void txtCookFlex_Click(object sender, EventArgs e)
        {
            editUserInput(txtCookFlex);
        }

        private void txtSCCookFlex1_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[0]);
        }

        private void txtSCCookFlex2_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[1]);
        }

        private void txtSCCookFlex3_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[2]);
        }

        private void txtSCCookFlex4_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[3]);
        }

        private void txtSCCookFlex5_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[4]);
        }

        private void txtSCCookFlex6_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[5]);
        }

        private void txtSCCookFlex7_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[6]);
        }

        private void txtSCCookFlex8_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[7]);
        }

        private void txtSCCookFlex9_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[8]);
        }

        private void txtSCCookFlex10_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[9]);
        }

        private void txtSCCookFlex11_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[10]);
        }

        private void txtSCCookFlex12_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCCookFlex[11]);
        }

        private void txtSCShake1Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCShake1Time);
        }

        private void txtSCShake2Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCShake2Time);
        }

        private void txtSCShake3Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtSCShake3Time);
        }

        private void txtFilterCount_Click(object sender, EventArgs e)
        {
            editUserInput(txtFilterCount);
        }

        private void txtInstantOn_Click(object sender, EventArgs e)
        {
            editUserInput(txtInstantOn);
        }

        private void txtShake1Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtShake1Time);
        }

        private void txtHoldTime_Click(object sender, EventArgs e)
        {
            editUserInput(txtHoldTime);
        }

        private void txtShake2Time_Click(object sender, EventArgs e)
        {
            editUserInput(txtShake2Time);
        }

        private void dgvMenuItems_SelectionChanged(object sender, EventArgs e)
        {

            // Moving to a new row loads that product; selecting the same row again loads nothing,
            // so programmatic reselection causes no reload.
            if (dgvMenuItems.SelectedRows.Count > 0)
            {

                if (currentProduct != dgvMenuItems.SelectedRows[0].Index)
                {
                    currentProduct = dgvMenuItems.SelectedRows[0].Index;
                    loadSelectedProduct();
                }

            }
            else
            {
                // With no row selected, the current row is selected again, so the grid always
                // marks the product being edited; the reselection re-enters this handler with an
                // unchanged index.
                int currpos = currentProduct;
                dgvMenuItems.Rows[currpos].Selected = true;
            }

            GC.KeepAlive(this);//ensure neither menu or downloadmenu is garbage collect before before data is saved
        }

        private void dtpTimeInput_Leave(object sender, EventArgs e)
        {
            // Leaving the editor commits its value and hides it; the result of readUserInput is
            // not checked here, unlike in FormClosing.
            readUserInput(dtpTimeInput);
            dtpTimeInput.Visible = false;
            GC.KeepAlive(this);
        }

        private void dtpSCTimeInput_Leave(object sender, EventArgs e)
        {
            readUserInput(dtpSCTimeInput);
            dtpSCTimeInput.Visible = false;
            GC.KeepAlive(this);
        }

        private void nudDecimalInput_Leave(object sender, EventArgs e)
        {
            nudDecimalInput.Validate();
            readUserInput(nudDecimalInput);
            nudDecimalInput.Visible = false;

            GC.KeepAlive(this);
        }

        private void nudSCDecimalInput_Leave(object sender, EventArgs e)
        {
            nudSCDecimalInput.Validate();
            readUserInput(nudSCDecimalInput);
            nudSCDecimalInput.Visible = false;

            GC.KeepAlive(this);
        }

        private void txtEditName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace (8) and Enter (13) always pass; any other key is dropped unless the native
            // character map has it for the current language.
            if (Convert.ToInt32(e.KeyChar) != 8 && Convert.ToInt32(e.KeyChar) != 13)
            {
                byte charMapped = (byte)currentInputLanguage;

                if (!Menus.JC6CharSet_isCharMapped(e.KeyChar, charMapped))
                {
                    e.Handled = true;
                }

            }
            GC.KeepAlive(this);
        }

        private void txtSCEditName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Convert.ToInt32(e.KeyChar) != 8 && Convert.ToInt32(e.KeyChar) != 13)
            {
                // Same filter as the product name editor, using the language of the segmented
                // page.
                byte charMapped = (byte)SCcurrentInputLanguage;

                if (!Menus.JC6CharSet_isCharMapped(e.KeyChar, charMapped))
                {
                    e.Handled = true;
                }

            }
            GC.KeepAlive(this);
        }

        private void txtEditName_KeyDown(object sender, KeyEventArgs e)
        {

            // Ctrl+A, C, X and Z act directly on txtNameInput and suppress the key.
            if (e.Control && e.KeyCode == Keys.A)
            {

                txtNameInput.SelectAll();
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {

                txtNameInput.Copy();
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.X)
            {

                txtNameInput.Cut();
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                int i;
                // Ctrl+V pastes only when every clipboard character other than backspace, CR and
                // LF is mapped for the current language; otherwise nothing is pasted, and the key
                // is suppressed either way.
                bool allMapped = true;

                String clipString = Clipboard.GetText();
                i = 0;

                while (i < clipString.Length)
                {
                    if (clipString[i] != 0x08 && clipString[i] != 0x0d && clipString[i] != 0x0A && !Menus.JC6CharSet_isCharMapped(clipString[i], (byte)currentInputLanguage))
                    {
                        allMapped = false;
                        break;
                    }
                    i = i + 1;
                }

                if (allMapped)
                {
                    txtNameInput.Paste();
                }
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.Z)
            {

                txtNameInput.Undo();
                e.SuppressKeyPress = true;
            }
            else if ((e.KeyValue == 13) && (txtNameInput.Lines.Length >= 2))//if user presses enter and name already has two lines
            {
                e.SuppressKeyPress = true;
            }
            GC.KeepAlive(this);
        }

        private void txtEditName_TextChanged(object sender, EventArgs e)
        {
            int FontMax;

            // FontMax is the number of characters a name line may hold: 6 for language 9 and for
            // any index outside 0 to 9, and 9 for the others.
            switch (currentInputLanguage)
            {
                case 0:
                    FontMax = 9;
                    //font string[9]
                    break;
                case 9:
                    FontMax = 6;
                    //font string[6]
                    break;
                case 3:
                    FontMax = 9;
                    //font string [9]
                    break;
                case 1:
                    FontMax = 9;
                    //font string [9]
                    break;
                case 2:
                    FontMax = 9;
                    //font string [9]
                    break;
                case 4:
                    FontMax = 9;
                    //font string [9]
                    break;
                case 5:
                    FontMax = 9;
                    //font string [9]
                    break;
                case 6:
                    FontMax = 9;
                    //font string [9]
                    break;
                case 7:
                    FontMax = 9;
                    //font string [9]
                    break;
                case 8:
                    FontMax = 9;
                    //font string [9]
                    break;
                default:
                    FontMax = 6;
                    //font string[6]
                    break;
            }

            //FontMax is now font characters + 1 to account for trailing /r for new line.
            if (txtNameInput.Lines.Length > 0)
            {
                // First line: more than FontMax + 1 characters is refused, and exactly FontMax + 1
                // is kept only when the character at FontMax - 1 is '\r'. With FontMax 9, a first
                // line of 11 characters restores nameOldValue.
                if ((txtNameInput.Lines[0] != null) && (txtNameInput.Lines[0].Length > (FontMax + 1)))
                {
                    // Assigning Text raises this handler again, this time with the restored value.
                    txtNameInput.Text = nameOldValue;
                }
                else if ((txtNameInput.Lines[0] != null) && (txtNameInput.Lines[0].Length == (FontMax + 1)))
                {
                    if (txtNameInput.Lines[0].ToCharArray()[FontMax - 1] != '\r')
                    {
                        txtNameInput.Text = nameOldValue;
                    }
                }
            }

            if (txtNameInput.Lines.Length > 1)
            {
                // The second line may hold at most FontMax characters.
                if ((txtNameInput.Lines[1] != null) && (txtNameInput.Lines[1].Length > FontMax))
                {
                    txtNameInput.Text = nameOldValue;
                }
            }

            if (txtNameInput.Lines.Length > 2)
            {
                // A third line is refused, and the caret is moved to the end of the restored text.
                txtNameInput.Text = nameOldValue;
                txtNameInput.SelectionStart = txtNameInput.Text.Length;
                GC.KeepAlive(this);
            }
            else
            {
                // Every character except LF must be mapped for the current language; valid text
                // becomes the new fallback, and invalid text is replaced by the last valid one.
                String chekStr = txtNameInput.szGetText();
                int chkInd = 0;
                bool validText = true;

                while (chkInd < chekStr.Length)
                {
                    if (chekStr[chkInd] != 0x0A && !Menus.JC6CharSet_isCharMapped(chekStr[chkInd], (byte)currentInputLanguage))
                    {
                        validText = false;
                        break;
                    }
                    chkInd = chkInd + 1;
                }

                if (validText)
                {
                    nameOldValue = txtNameInput.Text;
                }
                else
                {
                    txtNameInput.Text = nameOldValue;
                }
                GC.KeepAlive(this);

            }

        }

        private void txtNameInput_Leave(object sender, EventArgs e)
        {
            // Leaving the name editor stores the name and refreshes the list and page.
            readUserInput(txtNameInput);
            txtNameInput.Visible = false;
            GC.KeepAlive(this);

        }

        private void valueDisplayControls_MouseDown(object sender, MouseEventArgs e)
        {
            // While an editor is open, a click on a display control moves focus to it, so the
            // editor's Leave handler commits and hides it.
            if (nudDecimalInput.Visible || dtpTimeInput.Visible || txtNameInput.Visible || dtpSCTimeInput.Visible || nudSCDecimalInput.Visible)
            {
                Control controlItem;
                controlItem = ((Control)sender);
                controlItem.Focus();
            }

            GC.KeepAlive(this);
        }

        private void cbInputLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only a real change reloads, switching the product list and the shown product to the
            // new language's name slot.
            if (currentInputLanguage != cbInputLanguage.SelectedIndex)
            {
                currentInputLanguage = cbInputLanguage.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();
            }
        }

        private void cbSCInputLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes the segmented page's language, which loadProductNames uses while
            // pnlSegmentedCook is visible.
            if (SCcurrentInputLanguage != cbSCInputLanguage.SelectedIndex)
            {
                SCcurrentInputLanguage = cbSCInputLanguage.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();
            }
        }

        unsafe private void cbAfterCooking_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            // Writes only when the index differs from the cached one, so the refill in
            // loadSelectedProduct stores nothing. The index is stored as a signed byte, so -1 for
            // no selection reads back later as 255.
            if (currentoption != cbAfterCooking.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_AFTER_COOK_OFFSET) = (sbyte)cbAfterCooking.SelectedIndex;
                currentoption = cbAfterCooking.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake1Name_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            // The nine shake handlers share one pattern: compare with the cached index, write the
            // byte, update the cache, then reload; this one writes the name byte of shake 1.
            if (SCcurrentnameshake1 != cbSCShake1Name.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (0 * PRODUCT_SHAKE_SIZE) + SHAKE_NAME_OFFSET) = (sbyte)cbSCShake1Name.SelectedIndex;
                SCcurrentnameshake1 = cbSCShake1Name.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake2Name_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            // Shake n starts at PRODUCT_SHAKE_OFFSET + (n - 1) * PRODUCT_SHAKE_SIZE; for product
            // 3, the name byte of shake 2 is menu byte 352 + 2082 + 672 + 6 + 1 = 3113.
            if (SCcurrentnameshake2 != cbSCShake2Name.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (1 * PRODUCT_SHAKE_SIZE) + SHAKE_NAME_OFFSET) = (sbyte)cbSCShake2Name.SelectedIndex;
                SCcurrentnameshake2 = cbSCShake2Name.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake3Name_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            if (SCcurrentnameshake3 != cbSCShake3Name.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (2 * PRODUCT_SHAKE_SIZE) + SHAKE_NAME_OFFSET) = (sbyte)cbSCShake3Name.SelectedIndex;
                SCcurrentnameshake3 = cbSCShake3Name.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake1Mode_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            // Mode is byte 0 of each shake record.
            if (SCcurrentmodeshake1 != cbSCShake1Mode.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (0 * PRODUCT_SHAKE_SIZE) + SHAKE_MODE_OFFSET) = (sbyte)cbSCShake1Mode.SelectedIndex;
                SCcurrentmodeshake1 = cbSCShake1Mode.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake2Mode_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            if (SCcurrentmodeshake2 != cbSCShake2Mode.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (1 * PRODUCT_SHAKE_SIZE) + SHAKE_MODE_OFFSET) = (sbyte)cbSCShake2Mode.SelectedIndex;
                SCcurrentmodeshake2 = cbSCShake2Mode.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake3Mode_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            if (SCcurrentmodeshake3 != cbSCShake3Mode.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (2 * PRODUCT_SHAKE_SIZE) + SHAKE_MODE_OFFSET) = (sbyte)cbSCShake3Mode.SelectedIndex;
                SCcurrentmodeshake3 = cbSCShake3Mode.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();
            }
        }

        unsafe private void cbSCShake1Tone_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            // Tone is byte 2 of each shake record.
            if (SCcurrenttoneshake1 != cbSCShake1Tone.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (0 * PRODUCT_SHAKE_SIZE) + SHAKE_TONE_OFFSET) = (sbyte)cbSCShake1Tone.SelectedIndex;
                SCcurrenttoneshake1 = cbSCShake1Tone.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake2Tone_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            if (SCcurrenttoneshake2 != cbSCShake2Tone.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (1 * PRODUCT_SHAKE_SIZE) + SHAKE_TONE_OFFSET) = (sbyte)cbSCShake2Tone.SelectedIndex;
                SCcurrenttoneshake2 = cbSCShake2Tone.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();

            }
        }

        unsafe private void cbSCShake3Tone_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu();

            if (SCcurrenttoneshake3 != cbSCShake3Tone.SelectedIndex)
            {
                *(sbyte*)(menu + MENU_PRODUCTS_OFFSET + (currentProduct * PRODUCT_SIZE) + PRODUCT_SHAKE_OFFSET + (2 * PRODUCT_SHAKE_SIZE) + SHAKE_TONE_OFFSET) = (sbyte)cbSCShake3Tone.SelectedIndex;
                SCcurrenttoneshake3 = cbSCShake3Tone.SelectedIndex;
                loadProductNames();
                loadSelectedProduct();
            }
        }

        unsafe private byte* currentProductRecord()
        {
            // Fetches the native pointer anew on each call; product 2 gives menu + 352 + 1388,
            // that is menu + 1740.
            return (byte*)Menus.JC6Menus_getProductsMenu() + MENU_PRODUCTS_OFFSET + currentProduct * PRODUCT_SIZE;
        }

        /// <summary>
        /// The times and the temperatures are 16-bit fields, the other numbers single bytes.
        /// </summary>
        private bool isWideField(TextBox box)
        {
            // Fields that pass this test are read and written as a ushort at the Tag offset, and
            // the rest as a single byte.
            return timeBoxes.Contains(box) || box == txtCookTemp || txtSCCookTemp.Contains(box);
        }

        /// <summary>
        /// Stores text as UTF-8 in a name slot of size bytes, cut to fit.
        /// </summary>
        unsafe private static void storeName(byte* slot, int size, string text)
        {
            // GetBytes adds no terminator, so one is appended for the bounded native copy; fixed
            // pins the array while its address is in use.
            fixed (byte* utf8 = Encoding.UTF8.GetBytes(text + "\0"))
            {
                Utility.strcpy_s((sbyte*)slot, size, (sbyte*)utf8);
            }
        }

        /// <summary>
        /// Lists the product names in the language of the page that shows, the current one selected.
        /// </summary>
        unsafe private void loadProductNames()
        {
            // The segmented page has its own language; any other page uses currentInputLanguage.
            int language = pnlSegmentedCook.Visible ? SCcurrentInputLanguage : currentInputLanguage;
            // Points at record 0's name in that language, and row n adds n * PRODUCT_SIZE;
            // language 2 starts at record byte 119.
            byte* menu = (byte*)Menus.JC6Menus_getProductsMenu() + MENU_PRODUCTS_OFFSET + PRODUCT_NAMES_OFFSET + language * PRODUCT_NAME_SIZE;

            for (int itemNo = 0; itemNo < PRODUCT_COUNT; itemNo++)
            {
                // Fills all 40 rows: column 0 with the 1-based number, column 1 with the name
                // decoded from UTF-8.
                dgvMenuItems.Rows[itemNo].Cells[0].Value = Convert.ToString(itemNo + 1);
                dgvMenuItems.Rows[itemNo].Cells[1].Value = Utility.Utility_convertUtf8ToUnicode((sbyte*)(menu + itemNo * PRODUCT_SIZE));
            }
            // Keeps the grid's current cell on the product being edited after the refill.
            dgvMenuItems.CurrentCell = dgvMenuItems.Rows[currentProduct].Cells[0];
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the current product on both product pages. The cached list indices are set before
        /// the lists, so their handlers write nothing back.
        /// </summary>
        unsafe private void loadSelectedProduct()
        {
            byte* ptr = currentProductRecord();
            byte* shakes = ptr + PRODUCT_SHAKE_OFFSET;

            // Stored names separate lines with \n, and the TextBox needs \r\n to show the break.
            txtProductName.Text = Utility.Utility_convertUtf8ToUnicode((sbyte*)(ptr + PRODUCT_NAMES_OFFSET + currentInputLanguage * PRODUCT_NAME_SIZE)).Replace("\n", "\r\n");
            // Each value box's Tag is its byte offset in the record; wide fields are read as
            // ushort and the others as one byte, and time fields are shown as time strings.
            foreach (TextBox box in valueBoxes)
            {
                int field = (int)box.Tag;
                int value = isWideField(box) ? *(ushort*)(ptr + field) : ptr[field];
                box.Text = timeBoxes.Contains(box) ? Utility.Utility_getTimeString((ushort)value) : Convert.ToString(value);
            }
            (ptr[PRODUCT_SOLD_OFFSET] != 0 ? rbProductEnabled : rbProductDisabled).Checked = true;
            (ptr[(int)rbAIFEnabled.Tag] != 0 ? rbAIFEnabled : rbAIFDisabled).Checked = true;
            (ptr[(int)rbSegmentEnabled.Tag] != 0 ? rbSegmentEnabled : rbSegmentDisabled).Checked = true;

            // A stored byte beyond a list's item count makes a SelectedIndex assignment throw.
            currentoption = ptr[PRODUCT_AFTER_COOK_OFFSET];
            cbAfterCooking.SelectedIndex = currentoption;
            // The bytes of shake n sit at shakes[(n - 1) * PRODUCT_SHAKE_SIZE] plus the mode, name
            // or tone offset.
            SCcurrentmodeshake1 = shakes[SHAKE_MODE_OFFSET];
            SCcurrentnameshake1 = shakes[SHAKE_NAME_OFFSET];
            SCcurrenttoneshake1 = shakes[SHAKE_TONE_OFFSET];
            SCcurrentmodeshake2 = shakes[PRODUCT_SHAKE_SIZE + SHAKE_MODE_OFFSET];
            SCcurrentnameshake2 = shakes[PRODUCT_SHAKE_SIZE + SHAKE_NAME_OFFSET];
            SCcurrenttoneshake2 = shakes[PRODUCT_SHAKE_SIZE + SHAKE_TONE_OFFSET];
            SCcurrentmodeshake3 = shakes[2 * PRODUCT_SHAKE_SIZE + SHAKE_MODE_OFFSET];
            SCcurrentnameshake3 = shakes[2 * PRODUCT_SHAKE_SIZE + SHAKE_NAME_OFFSET];
            SCcurrenttoneshake3 = shakes[2 * PRODUCT_SHAKE_SIZE + SHAKE_TONE_OFFSET];
            cbSCShake1Mode.SelectedIndex = SCcurrentmodeshake1;
            cbSCShake1Name.SelectedIndex = SCcurrentnameshake1;
            cbSCShake1Tone.SelectedIndex = SCcurrenttoneshake1;
            cbSCShake2Mode.SelectedIndex = SCcurrentmodeshake2;
            cbSCShake2Name.SelectedIndex = SCcurrentnameshake2;
            cbSCShake2Tone.SelectedIndex = SCcurrenttoneshake2;
            cbSCShake3Mode.SelectedIndex = SCcurrentmodeshake3;
            cbSCShake3Name.SelectedIndex = SCcurrentnameshake3;
            cbSCShake3Tone.SelectedIndex = SCcurrenttoneshake3;

            // Byte 0 of the record is the picture index; an index at or past the list's count
            // shows no picture.
            pbProductImage.Image = ptr[0] < imlProducts.Images.Count ? imlProducts.Images[ptr[0]] : null;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the editor that fits the clicked value box over it, holding the stored value.
        /// </summary>
        unsafe private void editUserInput(TextBox box)
        {
            byte* ptr = currentProductRecord();
            Control editor;

            if (box == txtProductName)
            {
                // nameOldValue is set before Text, so the TextChanged checks fall back to the
                // stored name.
                nameOldValue = Utility.Utility_convertUtf8ToUnicode((sbyte*)(ptr + PRODUCT_NAMES_OFFSET + currentInputLanguage * PRODUCT_NAME_SIZE)).Replace("\n", "\r\n");
                txtNameInput.Text = nameOldValue;
                editor = txtNameInput;
            }
            else if (timeBoxes.Contains(box))
            {
                // Boxes inside pnlSegmentedCook use that page's editors; Contains finds the box at
                // any nesting depth.
                DateTimePicker picker = pnlSegmentedCook.Contains(box) ? dtpSCTimeInput : dtpTimeInput;
                // The field holds seconds, shown as a time of day from midnight; 90 appears as one
                // minute thirty seconds.
                picker.Value = DateTime.Today.AddSeconds(*(ushort*)(ptr + (int)box.Tag));
                editor = picker;
            }
            else
            {
                NumericUpDown number = pnlSegmentedCook.Contains(box) ? nudSCDecimalInput : nudDecimalInput;
                // Maximum is set before Value, since a Value above the old Maximum would throw;
                // wide fields allow 0 to 65535, byte fields 0 to 255.
                number.Maximum = isWideField(box) ? ushort.MaxValue : byte.MaxValue;
                number.Value = isWideField(box) ? *(ushort*)(ptr + (int)box.Tag) : ptr[(int)box.Tag];
                editor = number;
            }
            // The editor's Tag keeps the box so readUserInput can find the field, and Bounds lays
            // the editor over the box.
            editor.Tag = box;
            editor.Bounds = box.Bounds;
            editor.Visible = true;
            editor.BringToFront();
            editor.Focus();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Stores what an editor or a radio button holds into the current product. Returns false
        /// when the value is refused.
        /// </summary>
        unsafe private bool readUserInput(Control input)
        {
            byte* ptr = currentProductRecord();

            // Segmented times go through readTimeInput, whose result is returned as is.
            if (input == dtpSCTimeInput)
            {
                return readTimeInput();
            }
            if (input is RadioButton)
            {
                // Radios store 1 or 0 at their Tag offset.
                ptr[(int)input.Tag] = (byte)(((RadioButton)input).Checked ? 1 : 0);
                return true;
            }
            if (input == txtNameInput)
            {
                // The name goes into the current language's slot, then the list and the page are
                // reloaded to show it.
                storeName(ptr + PRODUCT_NAMES_OFFSET + currentInputLanguage * PRODUCT_NAME_SIZE, PRODUCT_NAME_SIZE, txtNameInput.szGetText());
                loadProductNames();
                loadSelectedProduct();
                return true;
            }

            // Other editors lead back to their box through Tag, and the box's Tag gives the field
            // offset.
            TextBox box = (TextBox)input.Tag;
            int field = (int)box.Tag;
            // Times are stored as seconds; a numeric value fits its field because editUserInput
            // set the editor's Maximum.
            int value = input == dtpTimeInput ? Utility.Utility_getTimeSeconds(dtpTimeInput.Value) : (int)((NumericUpDown)input).Value;
            if (isWideField(box))
            {
                *(ushort*)(ptr + field) = (ushort)value;
            }
            else
            {
                ptr[field] = (byte)value;
            }
            // The box shows the stored value in the same form loadSelectedProduct uses.
            box.Text = input == dtpTimeInput ? Utility.Utility_getTimeString((ushort)value) : Convert.ToString(value);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Replaces the product pictures with the ones chosen; cancel keeps them.
        /// </summary>
        private void editImageList()
        {
            using (OpenFileDialog dlgImages = new OpenFileDialog { Multiselect = true, Title = "Image List", Filter = "Pictures|*.bmp;*.png;*.jpg;*.jpeg;*.gif|All files|*.*" })
            {
                if (dlgImages.ShowDialog() == DialogResult.OK)
                {
                    // The old pictures are dropped only after OK; stored picture indexes are kept,
                    // so an index at or past the new count shows no picture.
                    imlProducts.Images.Clear();
                    foreach (string fileName in dlgImages.FileNames)
                    {
                        imlProducts.Images.Add(System.Drawing.Image.FromFile(fileName));
                    }
                    loadSelectedProduct();
                }
            }
        }

        /// <summary>
        /// Moves the current product to the next picture of the list, after the last to the first.
        /// </summary>
        unsafe private void selectProductImage()
        {
            byte* ptr = currentProductRecord();

            if (imlProducts.Images.Count > 0)
            {
                // Wraps to 0 after the last picture: with 3 pictures, index 2 becomes 0. With no
                // pictures nothing changes.
                ptr[0] = (byte)((ptr[0] + 1) % imlProducts.Images.Count);
                pbProductImage.Image = imlProducts.Images[ptr[0]];
            }
            GC.KeepAlive(this);
        }

        private void showPage(Panel page)
        {
            // Only the given panel stays visible, then the product list and fields are refilled
            // for it.
            foreach (Panel panel in new[] { pnlMenuProducts, pnlSegmentedCook, pnlMenuGroups, pnllanes })
            {
                panel.Visible = panel == page;
            }
            loadProductNames();
            loadSelectedProduct();
        }

        private void msiProducts_Click(object sender, EventArgs e)
        {
            // Brings the list to the current language first; since the index is equal, its handler
            // does nothing.
            cbInputLanguage.SelectedIndex = currentInputLanguage;
            showPage(pnlMenuProducts);
        }

        private void msiSegmentedCook_Click(object sender, EventArgs e)
        {
            showPage(pnlSegmentedCook);
        }

        private void msiGroups_Click(object sender, EventArgs e)
        {
            showPage(pnlMenuGroups);
            setGroupsView();
        }

        private void msiLanes_Click(object sender, EventArgs e)
        {
            // The lanes page keeps its language 1-based, while the shared index is 0-based.
            currentInputLanguage = SelectLaneLanguage - 1;
            loadLanesPage();
        }

        /// <summary>
        /// Shows the lanes page with the lane group last chosen, the first one at first.
        /// </summary>
        private void loadLanesPage()
        {
            setGroupsView();
            // Clamps to the list: 0 chooses the first group and a value past the count the last.
            // Example: with 5 groups, 0 gives index 0 and 7 gives index 4.
            lanegroup.SelectedIndex = Math.Max(1, Math.Min(SelectLaneGroup, lanegroup.Items.Count)) - 1;
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
            // handler is called directly to load the group and its lanes.
            lanegroup_SelectionChangeCommitted(lanegroup, EventArgs.Empty);
        }

        /// <summary>
        /// Mono raises SelectionChanged halfway through a click, while no row is selected, so the
        /// handler above selects the previous row again; this leaves the current one alone selected.
        /// </summary>
        private void dgvMenuItems_SelectionChangedOnMono(object sender, EventArgs e)
        {
            // ToList copies the selection first, since clearing Selected changes SelectedRows
            // during the loop.
            foreach (DataGridViewRow row in dgvMenuItems.SelectedRows.Cast<DataGridViewRow>().Where(r => r.Index != currentProduct).ToList())
            {
                row.Selected = false;
            }
        }

        private void dgvMenuGroups_SelectionChanged(object sender, EventArgs e)
        {
            // Only the selection of a different group reloads it.
            if (dgvMenuGroups.SelectedRows.Count > 0 && currentGroup != dgvMenuGroups.SelectedRows[0].Index)
            {
                currentGroup = dgvMenuGroups.SelectedRows[0].Index;
                loadSelectedGroup();
            }
        }

        /// <summary>
        /// Stores the group name when the user changed it; a refill of the box stores nothing.
        /// </summary>
        unsafe private void txtGroupName_TextChanged(object sender, EventArgs e)
        {
            // Group name slot for the current language and group; language 1, group 2 sits at byte
            // 39 + 224 + 56 = 319.
            byte* name = (byte*)Menus.JC6Menus_getProductGroups() + GROUP_NAMES_OFFSET + currentInputLanguage * GROUP_NAMES_LANGUAGE_SIZE + currentGroup * GROUP_NAME_SIZE;

            // Stores only when the box is enabled and its text differs from the stored name, so a
            // refill with the stored text writes nothing; the grid's name cell is then updated to
            // match.
            if (txtGroupName.Enabled && txtGroupName.Text != Utility.Utility_convertUtf8ToUnicode((sbyte*)name))
            {
                storeName(name, GROUP_NAME_SIZE, txtGroupName.Text);
                dgvMenuGroups.Rows[currentGroup].Cells[1].Value = txtGroupName.Text;
            }
            GC.KeepAlive(this);
        }

        unsafe private void rbGroupEnable_Click(object sender, EventArgs e)
        {
            byte* productGroups = (byte*)Menus.JC6Menus_getProductGroups();

            // Byte 4 + currentGroup of the group memory holds the group's enabled flag as 1 or 0.
            productGroups[4 + currentGroup] = (byte)(rbGroupEnabled.Checked ? 1 : 0);
            loadSelectedGroup();
            GC.KeepAlive(this);
        }

        private void dgvMenuGroupProducts_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only column 1 of a data row acts; header clicks have row index -1.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0)
            {
                groupProductClicked(e.RowIndex);
            }
        }

        private void cbGroupLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only a real change reloads the group and product names in the new language.
            if (currentInputLanguage != cbGroupLanguage.SelectedIndex)
            {
                currentInputLanguage = cbGroupLanguage.SelectedIndex;
                loadGroupAndProductNames();
            }
        }

        private void lanegroup_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The list is 0-based; SelectLaneGroup is 1-based and is set before
            // loadSelectionFeilds reads it.
            SelectLaneGroup = lanegroup.SelectedIndex + 1;
            currentGroup = lanegroup.SelectedIndex;
            loadSelectedGroup();
            loadSelectionFeilds();
        }

        private void languageselection_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Keeps the lanes language and the shared name language in step: list index 0 is
            // language 1 here and language 0 there.
            SelectLaneLanguage = languageselection.SelectedIndex + 1;
            currentInputLanguage = languageselection.SelectedIndex;
            loadSelectedGroup();
            loadSelectionFeilds();
        }

        private void lane_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ComboBox lane = (ComboBox)sender;
            // Passes the group index, the lane list's new index and the number held in the list's
            // Tag to SaveData.
            SaveData(lanegroup.SelectedIndex, lane.SelectedIndex, (int)lane.Tag);
        }
    }
}
