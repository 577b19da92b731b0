using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorneVex
{
    public partial class frmMain
    {
        private MenuStrip mnsMain;
        private ToolStripMenuItem msiNew, msiOpen, msiSave, msiSaveAs, msiExit;
        private ToolStripMenuItem msiProducts, msiSegmentedCook, msiGroups, msiLanes, msiAbout;
        private DataGridView dgvMenuItems;
        private Panel pnlMenuProducts, pnlSegmentedCook, pnlMenuGroups, pnllanes;
        private OpenFileDialog dlgOpenFile;
        private SaveFileDialog dlgSaveFile;

        // products page
        private ComboBox cbInputLanguage, cbAfterCooking;
        private TextBox txtProductName, txtCookTemp, txtCookTime, txtCookFlex, txtFilterCount, txtInstantOn;
        private TextBox txtShake1Time, txtHoldTime, txtShake2Time;
        private Panel pnlProductEnable, pnlAIFEnable, pnlSegmentEnable;
        private RadioButton rbProductEnabled, rbProductDisabled, rbAIFEnabled, rbAIFDisabled, rbSegmentEnabled, rbSegmentDisabled;
        private PictureBox pbProductImage;
        private Button btnImageList;
        private ImageList imlProducts;
        private TextBox txtNameInput;
        private NumericUpDown nudDecimalInput;
        private DateTimePicker dtpTimeInput;

        // segmented cook page
        private ComboBox cbSCInputLanguage;
        private TextBox[] txtSCCookTime, txtSCCookTemp, txtSCCookFlex;
        private TextBox txtSCShake1Time, txtSCShake2Time, txtSCShake3Time;
        private ComboBox cbSCShake1Mode, cbSCShake1Name, cbSCShake1Tone, cbSCShake2Mode, cbSCShake2Name, cbSCShake2Tone;
        private ComboBox cbSCShake3Mode, cbSCShake3Name, cbSCShake3Tone;
        private NumericUpDown nudSCDecimalInput;
        private DateTimePicker dtpSCTimeInput;

        // groups page
        private ComboBox cbGroupLanguage;
        private DataGridView dgvMenuGroups, dgvMenuGroupProducts;
        private Label lblGroupName;
        private TextBox txtGroupName;
        private Panel pnlGroupEnable;
        private RadioButton rbGroupEnabled, rbGroupDisabled;

        // lanes page
        private ComboBox lanegroup, languageselection;
        private ComboBox lane1, lane2, lane3, lane4, lane5, lane6, lane7, lane8, lane9, lane10, lane11, lane12;

        /// <summary>
        /// Value boxes of both product pages; each Tag is the offset of its field in the product
        /// record. The time boxes show 16-bit seconds.
        /// </summary>
        private readonly List<TextBox> valueBoxes = new List<TextBox>();
        private readonly List<TextBox> timeBoxes = new List<TextBox>();

        private void InitializeComponent()
        {
            mnsMain = new MenuStrip();
            ToolStripMenuItem msiFile = new ToolStripMenuItem("&File");
            msiNew = menuItem(msiFile, "&New", msiNew_Click);
            msiOpen = menuItem(msiFile, "&Open...", msiOpen_Click);
            msiSave = menuItem(msiFile, "&Save", msiSave_Click);
            msiSaveAs = menuItem(msiFile, "Save &As...", msiSaveAs_Click);
            msiFile.DropDownItems.Add(new ToolStripSeparator());
            msiExit = menuItem(msiFile, "E&xit", msiExit_Click);
            ToolStripMenuItem msiView = new ToolStripMenuItem("&View");
            msiProducts = menuItem(msiView, "&Products", msiProducts_Click);
            msiSegmentedCook = menuItem(msiView, "&Segmented Cook", msiSegmentedCook_Click);
            msiGroups = menuItem(msiView, "&Groups", msiGroups_Click);
            msiLanes = menuItem(msiView, "&Lanes", msiLanes_Click);
            ToolStripMenuItem msiHelp = new ToolStripMenuItem("&Help");
            msiAbout = menuItem(msiHelp, "&About", msiAbout_Click);
            mnsMain.Items.AddRange(new ToolStripItem[] { msiFile, msiView, msiHelp });

            dgvMenuItems = grid(0, 0, 230, 0, "No.", "Name");
            dgvMenuItems.Dock = DockStyle.Left;
            dgvMenuItems.Rows.Add(PRODUCT_COUNT);
            dgvMenuItems.SelectionChanged += dgvMenuItems_SelectionChanged;
            dgvMenuItems.SelectionChanged += dgvMenuItems_SelectionChangedOnMono;
            dlgOpenFile = new OpenFileDialog();
            dlgSaveFile = new SaveFileDialog();
            pnlMenuProducts = page();
            pnlSegmentedCook = page();
            pnlMenuGroups = page();
            pnllanes = page();

            // products page
            label(pnlMenuProducts, "Input Language", 20, 18);
            cbInputLanguage = list(pnlMenuProducts, 130, 15, 10, "Language ", cbInputLanguage_SelectedIndexChanged);
            label(pnlMenuProducts, "Product Name", 20, 55);
            txtProductName = valueBox(pnlMenuProducts, 130, 52, 0, txtProductName_Click);
            txtProductName.Multiline = true;
            txtProductName.Height = 40;
            txtCookTemp = numberBox(pnlMenuProducts, "Cook Temp", 20, 110, 588, txtCookTemp_Click);
            txtCookTime = timeBox(pnlMenuProducts, "Cook Time", 20, 140, 586, txtCookTime_Click);
            txtCookFlex = numberBox(pnlMenuProducts, "Cook Flex", 20, 170, 590, txtCookFlex_Click);
            txtFilterCount = numberBox(pnlMenuProducts, "Filter Count", 20, 200, 591, txtFilterCount_Click);
            txtInstantOn = numberBox(pnlMenuProducts, "Instant On", 20, 230, 688, txtInstantOn_Click);
            txtShake1Time = timeBox(pnlMenuProducts, "Shake 1 Time", 290, 110, 670, txtShake1Time_Click);
            txtHoldTime = timeBox(pnlMenuProducts, "Hold Time", 290, 140, 668, txtHoldTime_Click);
            txtShake2Time = timeBox(pnlMenuProducts, "Shake 2 Time", 290, 170, 676, txtShake2Time_Click);
            label(pnlMenuProducts, "After Cooking", 290, 203);
            cbAfterCooking = list(pnlMenuProducts, 400, 200, 4, "", cbAfterCooking_SelectedIndexChanged);
            pnlProductEnable = radioPair(pnlMenuProducts, "Product", 20, 270, 667, out rbProductEnabled, out rbProductDisabled);
            pnlAIFEnable = radioPair(pnlMenuProducts, "AIF", 20, 300, 666, out rbAIFEnabled, out rbAIFDisabled);
            pnlSegmentEnable = radioPair(pnlMenuProducts, "Segmented Cook", 20, 330, 664, out rbSegmentEnabled, out rbSegmentDisabled);
            rbProductEnabled.CheckedChanged += rbProductEnabled_CheckedChanged;
            rbAIFEnabled.CheckedChanged += rbAIFEnabled_CheckedChanged;
            rbSegmentEnabled.CheckedChanged += rbSegmentEnabled_CheckedChanged;
            imlProducts = new ImageList { ImageSize = new Size(96, 96), ColorDepth = ColorDepth.Depth32Bit };
            pbProductImage = new PictureBox { Location = new Point(560, 52), Size = new Size(96, 96), BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
            pbProductImage.Click += pbProductImage_Click;
            btnImageList = new Button { Text = "Image List", Location = new Point(560, 155), Size = new Size(96, 25) };
            btnImageList.Click += btnImageList_Click;
            pnlMenuProducts.Controls.AddRange(new Control[] { pbProductImage, btnImageList });
            txtNameInput = new TextBox { Multiline = true, AcceptsReturn = true, Visible = false };
            txtNameInput.KeyPress += txtEditName_KeyPress;
            txtNameInput.KeyDown += txtEditName_KeyDown;
            txtNameInput.TextChanged += txtEditName_TextChanged;
            txtNameInput.Leave += txtNameInput_Leave;
            nudDecimalInput = new NumericUpDown { Visible = false };
            nudDecimalInput.Leave += nudDecimalInput_Leave;
            dtpTimeInput = timePicker();
            dtpTimeInput.Leave += dtpTimeInput_Leave;
            pnlMenuProducts.Controls.AddRange(new Control[] { txtNameInput, nudDecimalInput, dtpTimeInput });

            // segmented cook page
            label(pnlSegmentedCook, "Input Language", 20, 18);
            cbSCInputLanguage = list(pnlSegmentedCook, 130, 15, 10, "Language ", cbSCInputLanguage_SelectedIndexChanged);
            EventHandler[] timeClicks = { txtSCMode1Time_Click, txtSCMode2Time_Click, txtSCMode3Time_Click, txtSCMode4Time_Click, txtSCMode5Time_Click, txtSCMode6Time_Click, txtSCMode7Time_Click, txtSCMode8Time_Click, txtSCMode9Time_Click, txtSCMode10Time_Click, txtSCMode11Time_Click, txtSCMode12Time_Click };
            EventHandler[] tempClicks = { txtSCCookTemp1_Click, txtSCCookTemp2_Click, txtSCCookTemp3_Click, txtSCCookTemp4_Click, txtSCCookTemp5_Click, txtSCCookTemp6_Click, txtSCCookTemp7_Click, txtSCCookTemp8_Click, txtSCCookTemp9_Click, txtSCCookTemp10_Click, txtSCCookTemp11_Click, txtSCCookTemp12_Click };
            EventHandler[] flexClicks = { txtSCCookFlex1_Click, txtSCCookFlex2_Click, txtSCCookFlex3_Click, txtSCCookFlex4_Click, txtSCCookFlex5_Click, txtSCCookFlex6_Click, txtSCCookFlex7_Click, txtSCCookFlex8_Click, txtSCCookFlex9_Click, txtSCCookFlex10_Click, txtSCCookFlex11_Click, txtSCCookFlex12_Click };
            txtSCCookTime = new TextBox[12];
            txtSCCookTemp = new TextBox[12];
            txtSCCookFlex = new TextBox[12];
            label(pnlSegmentedCook, "Time", 130, 50);
            label(pnlSegmentedCook, "Temp", 220, 50);
            label(pnlSegmentedCook, "Flex", 310, 50);
            for (int j = 0; j < 12; j++)
            {
                txtSCCookTime[j] = timeBox(pnlSegmentedCook, "Segment " + (j + 1), 20, 72 + j * 27, 592 + j * 6, timeClicks[j]);
                txtSCCookTemp[j] = numberBox(pnlSegmentedCook, null, 220, 72 + j * 27, 594 + j * 6, tempClicks[j]);
                txtSCCookFlex[j] = numberBox(pnlSegmentedCook, null, 310, 72 + j * 27, 596 + j * 6, flexClicks[j]);
                txtSCCookTime[j].Name = "txtSCMode" + (j + 1) + "Time";
                txtSCCookTemp[j].Name = "txtSCCookTemp" + (j + 1);
                txtSCCookFlex[j].Name = "txtSCCookFlex" + (j + 1);
            }
            label(pnlSegmentedCook, "Mode", 220, 405);
            label(pnlSegmentedCook, "Name", 310, 405);
            label(pnlSegmentedCook, "Tone", 400, 405);
            txtSCShake1Time = timeBox(pnlSegmentedCook, "Shake 1", 20, 427, 670, txtSCShake1Time_Click);
            txtSCShake2Time = timeBox(pnlSegmentedCook, "Shake 2", 20, 454, 676, txtSCShake2Time_Click);
            txtSCShake3Time = timeBox(pnlSegmentedCook, "Shake 3", 20, 481, 682, txtSCShake3Time_Click);
            cbSCShake1Mode = list(pnlSegmentedCook, 220, 427, 4, "", cbSCShake1Mode_SelectedIndexChanged);
            cbSCShake1Name = list(pnlSegmentedCook, 310, 427, 4, "", cbSCShake1Name_SelectedIndexChanged);
            cbSCShake1Tone = list(pnlSegmentedCook, 400, 427, 4, "", cbSCShake1Tone_SelectedIndexChanged);
            cbSCShake2Mode = list(pnlSegmentedCook, 220, 454, 4, "", cbSCShake2Mode_SelectedIndexChanged);
            cbSCShake2Name = list(pnlSegmentedCook, 310, 454, 4, "", cbSCShake2Name_SelectedIndexChanged);
            cbSCShake2Tone = list(pnlSegmentedCook, 400, 454, 4, "", cbSCShake2Tone_SelectedIndexChanged);
            cbSCShake3Mode = list(pnlSegmentedCook, 220, 481, 4, "", cbSCShake3Mode_SelectedIndexChanged);
            cbSCShake3Name = list(pnlSegmentedCook, 310, 481, 4, "", cbSCShake3Name_SelectedIndexChanged);
            cbSCShake3Tone = list(pnlSegmentedCook, 400, 481, 4, "", cbSCShake3Tone_SelectedIndexChanged);
            nudSCDecimalInput = new NumericUpDown { Visible = false };
            nudSCDecimalInput.Leave += nudSCDecimalInput_Leave;
            dtpSCTimeInput = timePicker();
            dtpSCTimeInput.Leave += dtpSCTimeInput_Leave;
            pnlSegmentedCook.Controls.AddRange(new Control[] { nudSCDecimalInput, dtpSCTimeInput });

            // groups page
            label(pnlMenuGroups, "Input Language", 20, 18);
            cbGroupLanguage = list(pnlMenuGroups, 130, 15, 10, "Language ", cbGroupLanguage_SelectedIndexChanged);
            dgvMenuGroups = grid(20, 50, 250, 200, "No.", "Name");
            dgvMenuGroups.SelectionChanged += dgvMenuGroups_SelectionChanged;
            lblGroupName = label(pnlMenuGroups, "Group Name", 20, 268);
            txtGroupName = new TextBox { Location = new Point(120, 265), Size = new Size(150, 20) };
            txtGroupName.TextChanged += txtGroupName_TextChanged;
            pnlMenuGroups.Controls.Add(txtGroupName);
            pnlGroupEnable = radioPair(pnlMenuGroups, "Group", 20, 300, 0, out rbGroupEnabled, out rbGroupDisabled);
            rbGroupEnabled.Click += rbGroupEnable_Click;
            rbGroupDisabled.Click += rbGroupEnable_Click;
            dgvMenuGroupProducts = grid(300, 50, 420, 500, "No.", null, "Name");
            dgvMenuGroupProducts.Rows.Add(PRODUCT_COUNT);
            dgvMenuGroupProducts.CellClick += dgvMenuGroupProducts_CellClick;
            pnlMenuGroups.Controls.AddRange(new Control[] { dgvMenuGroups, dgvMenuGroupProducts });

            // lanes page
            label(pnllanes, "Lane Group", 20, 18);
            lanegroup = list(pnllanes, 120, 15, 0, "", null);
            lanegroup.Width = 200;
            lanegroup.SelectionChangeCommitted += lanegroup_SelectionChangeCommitted;
            label(pnllanes, "Language", 20, 48);
            languageselection = list(pnllanes, 120, 45, 10, "Language ", null);
            languageselection.SelectionChangeCommitted += languageselection_SelectionChangeCommitted;
            ComboBox[] lanes = new ComboBox[12];
            for (int n = 1; n <= 12; n++)
            {
                label(pnllanes, "Lane " + n, 20, 58 + n * 30);
                lanes[n - 1] = list(pnllanes, 120, 55 + n * 30, 0, "", null);
                lanes[n - 1].Width = 200;
                lanes[n - 1].Tag = n;
                lanes[n - 1].SelectionChangeCommitted += lane_SelectionChangeCommitted;
            }
            lane1 = lanes[0]; lane2 = lanes[1]; lane3 = lanes[2]; lane4 = lanes[3]; lane5 = lanes[4]; lane6 = lanes[5];
            lane7 = lanes[6]; lane8 = lanes[7]; lane9 = lanes[8]; lane10 = lanes[9]; lane11 = lanes[10]; lane12 = lanes[11];

            // The products page is on top of the others, the list left of them, the menu above.
            Controls.AddRange(new Control[] { pnlMenuProducts, pnlSegmentedCook, pnlMenuGroups, pnllanes, dgvMenuItems, mnsMain });
            MainMenuStrip = mnsMain;
            ClientSize = new Size(1000, 620);
            StartPosition = FormStartPosition.CenterScreen;
            FormClosing += frmMain_FormClosing;
        }

        /// <summary>
        /// Mono's grid fails to dispose while a row is selected, so the selections go first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                dgvMenuItems.SelectionChanged -= dgvMenuItems_SelectionChanged;
                dgvMenuItems.SelectionChanged -= dgvMenuItems_SelectionChangedOnMono;
                dgvMenuItems.ClearSelection();
                dgvMenuGroups.ClearSelection();
                dgvMenuGroupProducts.ClearSelection();
            }
            base.Dispose(disposing);
        }

        private static ToolStripMenuItem menuItem(ToolStripMenuItem parent, string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
            parent.DropDownItems.Add(item);
            return item;
        }

        private static Panel page()
        {
            return new Panel { Dock = DockStyle.Fill, Visible = false };
        }

        private static Label label(Control parent, string text, int x, int y)
        {
            Label label = new Label { Text = text, Location = new Point(x, y), AutoSize = true };
            parent.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// A drop-down list of count items: prefix + 1 ... prefix + count.
        /// </summary>
        private static ComboBox list(Control parent, int x, int y, int count, string prefix, EventHandler selectedIndexChanged)
        {
            ComboBox list = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, y), Width = prefix.Length > 0 ? 110 : 80 };
            for (int i = 1; i <= count; i++)
            {
                list.Items.Add(prefix + i);
            }
            if (selectedIndexChanged != null)
            {
                list.SelectedIndexChanged += selectedIndexChanged;
            }
            parent.Controls.Add(list);
            return list;
        }

        /// <summary>
        /// A read-only grid with one full row selected; a null header makes a check box column.
        /// </summary>
        private static DataGridView grid(int x, int y, int width, int height, params string[] headers)
        {
            DataGridView grid = new DataGridView
            {
                Location = new Point(x, y), Size = new Size(width, height), ReadOnly = true, MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersVisible = false,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false
            };
            foreach (string header in headers)
            {
                DataGridViewColumn column = header == null ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                column.HeaderText = header;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.AutoSizeMode = header == "Name" ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.AllCells;
                grid.Columns.Add(column);
            }
            return grid;
        }

        private static Panel radioPair(Control parent, string text, int x, int y, int field, out RadioButton enabled, out RadioButton disabled)
        {
            label(parent, text, x, y + 5);
            enabled = new RadioButton { Text = "Enabled", Location = new Point(0, 2), Width = 90, Tag = field };
            disabled = new RadioButton { Text = "Disabled", Location = new Point(95, 2), Width = 90 };
            Panel pair = new Panel { Location = new Point(x + 110, y), Size = new Size(190, 26) };
            pair.Controls.AddRange(new Control[] { enabled, disabled });
            parent.Controls.Add(pair);
            return pair;
        }

        private TextBox valueBox(Control parent, int x, int y, int field, EventHandler click)
        {
            TextBox box = new TextBox { Location = new Point(x, y), Size = new Size(80, 20), ReadOnly = true, BackColor = SystemColors.Window, Tag = field };
            box.Click += click;
            box.MouseDown += valueDisplayControls_MouseDown;
            parent.Controls.Add(box);
            return box;
        }

        private TextBox numberBox(Control parent, string text, int x, int y, int field, EventHandler click)
        {
            if (text != null)
            {
                label(parent, text, x, y + 3);
            }
            TextBox box = valueBox(parent, x + (text != null ? 110 : 0), y, field, click);
            valueBoxes.Add(box);
            return box;
        }

        private TextBox timeBox(Control parent, string text, int x, int y, int field, EventHandler click)
        {
            TextBox box = numberBox(parent, text, x, y, field, click);
            timeBoxes.Add(box);
            return box;
        }

        private static DateTimePicker timePicker()
        {
            return new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm:ss", ShowUpDown = true, Visible = false };
        }
    }
}
