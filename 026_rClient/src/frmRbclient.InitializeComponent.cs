/*
 * Builds the borderless main window's controls, menus and event wiring, with layout suspended
 * until every control is attached.
 */
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace rClient
{
	public partial class frmRbclient : Form
	{
        public void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager component = new ComponentResourceManager(typeof(frmRbclient));
            pnltopPanel = new Panel();
            pictureBoxIcon = new PictureBox();
            panel1 = new Panel();
            picBoxEH_Alert = new PictureBox();
            lbtnMinimize = new LinkLabel();
            lbtnClose = new LinkLabel();
            lbtnMaxmize2 = new LinkLabel();
            lbtnMaximize = new LinkLabel();
            picBoxEH = new PictureBox();
            lblHeader = new Label();
            lblContents = new Label();
            ToolStripbtnNewSet = new ToolStripButton();
            ToolStripSeparator1 = new ToolStripSeparator();
            ToolStripbtnSave = new ToolStripButton();
            ToolStripSeparator2 = new ToolStripSeparator();
            ToolStripbtnAutoselect = new ToolStripButton();
            ToolStripSeparator3 = new ToolStripSeparator();
            ToolStripbtnEditAutoselect = new ToolStripButton();
            ToolStripSeparator4 = new ToolStripSeparator();
            ToolStripbtnPreferences = new ToolStripButton();
            ToolStripSeparator5 = new ToolStripSeparator();
            ToolStripbtnViewDetails = new ToolStripButton();
            ToolStripSeparator6 = new ToolStripSeparator();
            ToolStripbtnInclude = new ToolStripButton();
            ToolStripSeparator7 = new ToolStripSeparator();
            ToolStripbtnExclude = new ToolStripButton();
            ToolStripSeparator8 = new ToolStripSeparator();
            ToolStripbtnClear = new ToolStripButton();
            ToolStripSeparator9 = new ToolStripSeparator();
            ToolStripbtnBack = new ToolStripButton();
            panel5 = new Panel();
            statusStripBottom = new StatusStrip();
            tlstrpStatusMessage = new ToolStripStatusLabel();
            TstrpstsLblSQLInstanceName = new ToolStripStatusLabel();
            folderView1 = new FolderView();
            filevw = new FileView(components);
            toolStripTop = new ToolStrip();
            ToolStripbtnIncludePermission = new ToolStripButton();
            toolStripSeparator10 = new ToolStripSeparator();
            toolStripSeparator11 = new ToolStripSeparator();
            ToolStripbtnRefresh = new ToolStripButton();
            spltmaincontainer = new SplitContainer();
            dTree = new TreeView();
            lblPosistionSet = new Label();
            lblLineShape = new Label();
            lblScheduleDetails = new Label();
            cmbbackupset = new ComboBox();
            lblBackupset = new Label();
            menuStripVertical = new MenuStrip();
            tstriptop = new ToolStripMenuItem();
            mnuSetMenu = new ToolStripMenuItem();
            mnuNewSet = new ToolStripMenuItem();
            mnuSaveSet = new ToolStripMenuItem();
            mnuSaveSetAs = new ToolStripMenuItem();
            mnuRenameSet = new ToolStripMenuItem();
            mnuDeleteSet = new ToolStripMenuItem();
            mnuOneDriveOptions = new ToolStripMenuItem();
            tstripMediator = new ToolStripMenuItem();
            mnuAutoSelect = new ToolStripMenuItem();
            mnuSchedule = new ToolStripMenuItem();
            mnuAutoSelectToggle = new ToolStripMenuItem();
            mnuGlobalFilter = new ToolStripMenuItem();
            tstripMid2 = new ToolStripMenuItem();
            mnuRunMenu = new ToolStripMenuItem();
            mnuRunSchedule = new ToolStripMenuItem();
            mnuRunNow = new ToolStripMenuItem();
            mnuLocal = new ToolStripMenuItem();
            mnuResumeLast = new ToolStripMenuItem();
            mnuCancelLast = new ToolStripMenuItem();
            mnuSynch = new ToolStripMenuItem();
            mnuRunSynch0 = new ToolStripMenuItem();
            mnuRunSynch1 = new ToolStripMenuItem();
            mnuRunSynch2 = new ToolStripMenuItem();
            mnuTC2 = new ToolStripMenuItem();
            tstripMid3 = new ToolStripMenuItem();
            mnuSelectRestore = new ToolStripMenuItem();
            mnuSelectiveRestore = new ToolStripMenuItem();
            mnuRestoreAll = new ToolStripMenuItem();
            tstripmid4 = new ToolStripMenuItem();
            mnuScheduler = new ToolStripMenuItem();
            mnuPreferences = new ToolStripMenuItem();
            mnuChangeKey = new ToolStripMenuItem();
            mnuLocalMirror = new ToolStripMenuItem();
            mnuCloudServicesOptions = new ToolStripMenuItem();
            mnuDelete = new ToolStripMenuItem();
            mnuConvertDB = new ToolStripMenuItem();
            mnuSendDiagnostics = new ToolStripMenuItem();
            networkDrivesToolStripMenuItem = new ToolStripMenuItem();
            mnuSimple = new ToolStripMenuItem();
            mnuOneDrive = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripMenuItem();
            mnuView = new ToolStripMenuItem();
            mnuViewUTypes = new ToolStripMenuItem();
            logsToolStripMenuItem = new ToolStripMenuItem();
            sessionLogToolStripMenuItem = new ToolStripMenuItem();
            backupLogToolStripMenuItem = new ToolStripMenuItem();
            log1ToolStripMenuItem = new ToolStripMenuItem();
            log2ToolStripMenuItem = new ToolStripMenuItem();
            log3ToolStripMenuItem = new ToolStripMenuItem();
            moreLogsToolStripMenuItem = new ToolStripMenuItem();
            restoreLogToolStripMenuItem = new ToolStripMenuItem();
            clearSessionLogToolStripMenuItem = new ToolStripMenuItem();
            viewEditLogFolderToolStripMenuItem = new ToolStripMenuItem();
            mnuSessionLog = new ToolStripMenuItem();
            mnuBackupLogs = new ToolStripMenuItem();
            mnubackupLog1 = new ToolStripMenuItem();
            mnubackupLog2 = new ToolStripMenuItem();
            mnubackupLog3 = new ToolStripMenuItem();
            mnuMoreLogs = new ToolStripMenuItem();
            mnuRestoreLog = new ToolStripMenuItem();
            logsSeparator = new ToolStripSeparator();
            mnuClearSLog = new ToolStripMenuItem();
            mnuLogFolder = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripMenuItem();
            mnuThreats = new ToolStripMenuItem();
            toolStripMenuItem4 = new ToolStripMenuItem();
            mnuHelpMenu = new ToolStripMenuItem();
            mnuHelpSelect = new ToolStripMenuItem();
            mnuConfigureupdates = new ToolStripMenuItem();
            mnuPrintForm = new ToolStripMenuItem();
            mnuHelpAbout = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripMenuItem();
            mnuExit = new ToolStripMenuItem();
            mnuOptionsMenu = new ToolStripMenuItem();
            mnuPreferences1 = new ToolStripMenuItem();
            mnuChangeKey1 = new ToolStripMenuItem();
            mnuDelete1 = new ToolStripMenuItem();
            mnuLocalMirror1 = new ToolStripMenuItem();
            mnuCloudServicesOptions1 = new ToolStripMenuItem();            
            mnuSimple1 = new ToolStripMenuItem();
            mnuPlugins = new ToolStripMenuItem();
            mnuConvertDB1 = new ToolStripMenuItem();
            tmrMain = new Timer(components);
            mnuselect = new ContextMenuStrip(components);
            mnuInclude = new ToolStripMenuItem();
            mnuExclude = new ToolStripMenuItem();
            mnuClear = new ToolStripMenuItem();
            mnuIncludePermission = new ToolStripMenuItem();
            mnuProperties = new ToolStripMenuItem();
            mnuselectsep1 = new ToolStripSeparator();
            mnuSetArchiveFlag = new ToolStripMenuItem();
            mnuResetArchive = new ToolStripMenuItem();
            mnuSetModDateTime = new ToolStripMenuItem();
            mnuClearAll = new ToolStripMenuItem();
            mnusqledit = new ToolStripMenuItem();
            mnusqlconnect = new ToolStripMenuItem();
            mnusqldisconnect = new ToolStripMenuItem();
            mnuAddBackupItem = new ToolStripMenuItem();
            mnuAddSite = new ToolStripMenuItem();
            mnuAdmin = new ToolStripMenuItem();
            mnuselectsep2 = new ToolStripSeparator();
            mnuSelectAS = new ToolStripMenuItem();
            mnuSelectASInc = new ToolStripMenuItem();
            mnuSelectASExl = new ToolStripMenuItem();
            mnuSelectASClr = new ToolStripMenuItem();
            mnuselectsep3 = new ToolStripSeparator();
            mnuASUser = new ToolStripMenuItem();
            mnuASUserDel = new ToolStripMenuItem();
            imgExchList = new ImageList(components);
            imageL = new ImageList(components);
            dTreeMenu = new ContextMenuStrip(components);
            dTreeMenuInclude = new ToolStripMenuItem();
            dTreeMenuClear = new ToolStripMenuItem();
            mnuTop = new ContextMenuStrip(components);
            mnuTopRestore = new ToolStripMenuItem();
            mnuTopMinimize = new ToolStripMenuItem();
            mnuTopMaximize = new ToolStripMenuItem();
            mnuTopClose = new ToolStripMenuItem();
            pnlMain = new Panel();
            pnltopPanel.SuspendLayout();
            ((ISupportInitialize)(pictureBoxIcon)).BeginInit();
            panel1.SuspendLayout();
            ((ISupportInitialize)(picBoxEH_Alert)).BeginInit();
            ((ISupportInitialize)(picBoxEH)).BeginInit();
            statusStripBottom.SuspendLayout();
            toolStripTop.SuspendLayout();
            ((ISupportInitialize)(spltmaincontainer)).BeginInit();
            spltmaincontainer.Panel1.SuspendLayout();
            spltmaincontainer.Panel2.SuspendLayout();
            spltmaincontainer.SuspendLayout();
            menuStripVertical.SuspendLayout();
            mnuselect.SuspendLayout();
            dTreeMenu.SuspendLayout();
            mnuTop.SuspendLayout();
            pnlMain.SuspendLayout();
            SuspendLayout();
            pnltopPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnltopPanel.BackColor = Color.FromArgb(1, 116, 199);
            pnltopPanel.Controls.Add(pictureBoxIcon);
            pnltopPanel.Controls.Add(panel1);
            pnltopPanel.Controls.Add(lblHeader);
            pnltopPanel.Location = new Point(0, 0);
            pnltopPanel.Name = "pnltopPanel";
            pnltopPanel.Size = new Size(958, 37);
            pnltopPanel.TabIndex = 93;
            pnltopPanel.DoubleClick += pnltopPanel_DoubleClick;
            pnltopPanel.MouseDown += pnltopPanel_MouseDown;
            pnltopPanel.MouseMove += pnltopPanel_MouseMove;
            pnltopPanel.MouseUp += pnltopPanel_MouseUp;
            pictureBoxIcon.Location = new Point(3, 3);
            pictureBoxIcon.Name = "pictureBoxIcon";
            pictureBoxIcon.Size = new Size(cCaption, cCaption);
            pictureBoxIcon.TabIndex = 89;
            pictureBoxIcon.TabStop = false;
            pictureBoxIcon.MouseClick += pictureBoxIcon_MouseClick;
            panel1.AutoSize = true;
            panel1.Controls.Add(picBoxEH_Alert);
            panel1.Controls.Add(lbtnMinimize);
            panel1.Controls.Add(lbtnClose);
            panel1.Controls.Add(lbtnMaxmize2);
            panel1.Controls.Add(lbtnMaximize);
            panel1.Controls.Add(picBoxEH);
            panel1.Dock = DockStyle.Right;
            panel1.Location = new Point(837, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(121, 37);
            panel1.TabIndex = 2;
            picBoxEH_Alert.Cursor = Cursors.Hand;
            picBoxEH_Alert.Location = new Point(cCaption, 7);
            picBoxEH_Alert.Name = "picBoxEH_Alert";
            picBoxEH_Alert.Size = new Size(20, 20);
            picBoxEH_Alert.TabIndex = 92;
            picBoxEH_Alert.TabStop = false;
            picBoxEH_Alert.Visible = false;
            picBoxEH_Alert.Click += picBoxEH_Alert_Click;
            lbtnMinimize.AutoSize = true;
            lbtnMinimize.BackColor = Color.Silver;
            lbtnMinimize.Font = new Font("Lucida Console", 12f, FontStyle.Bold);
            lbtnMinimize.LinkArea = new LinkArea(0, 1);
            lbtnMinimize.Location = new Point(56, 1);
            lbtnMinimize.Name = "lbtnMinimize";
            lbtnMinimize.Size = new Size(19, 16);
            lbtnMinimize.TabIndex = 87;
            lbtnMinimize.TabStop = true;
            lbtnMinimize.Text = "-";
            lbtnMinimize.LinkClicked += lbtnMinimize_LinkClicked;
            lbtnMinimize.MouseLeave += lbtnMinimize_MouseLeave;
            lbtnMinimize.MouseHover += lbtnMinimize_MouseHover;
            lbtnClose.AutoSize = true;
            lbtnClose.BackColor = Color.Silver;
            lbtnClose.Font = new Font("Lucida Console", 12f, FontStyle.Bold);
            lbtnClose.LinkArea = new LinkArea(0, 1);
            lbtnClose.Location = new Point(99, 0);
            lbtnClose.Name = "lbtnClose";
            lbtnClose.Size = new Size(19, 16);
            lbtnClose.TabIndex = 86;
            lbtnClose.TabStop = true;
            lbtnClose.Text = "X";
            lbtnClose.LinkClicked += lbtnClose_LinkClicked;
            lbtnClose.MouseLeave += lbtnClose_MouseLeave;
            lbtnClose.MouseHover += lbtnClose_MouseHover;
            lbtnMaxmize2.BackColor = Color.Transparent;
            lbtnMaxmize2.Font = new Font("Wingdings", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 2);
            lbtnMaxmize2.LinkArea = new LinkArea(0, 1);
            lbtnMaxmize2.Location = new Point(75, 4);
            lbtnMaxmize2.Name = "lbtnMaxmize2";
            lbtnMaxmize2.Size = new Size(HTBOTTOMRIGHT, 22);
            lbtnMaxmize2.TabIndex = 90;
            lbtnMaxmize2.TabStop = true;
            lbtnMaxmize2.Text = "r";
            lbtnMaxmize2.LinkClicked += lbtnMaxmize2_LinkClicked;
            lbtnMaxmize2.MouseLeave += lbtnMaxmize2_MouseLeave;
            lbtnMaxmize2.MouseHover += lbtnMaxmize2_MouseHover;
            lbtnMaximize.AutoSize = true;
            lbtnMaximize.BackColor = Color.Transparent;
            lbtnMaximize.Font = new Font("Wingdings", 12f, FontStyle.Regular, GraphicsUnit.Point, 2);
            lbtnMaximize.LinkArea = new LinkArea(0, 1);
            lbtnMaximize.Location = new Point(78, 0);
            lbtnMaximize.Name = "lbtnMaximize";
            lbtnMaximize.Size = new Size(22, HTBOTTOMRIGHT);
            lbtnMaximize.TabIndex = 89;
            lbtnMaximize.TabStop = true;
            lbtnMaximize.Text = "r";
            lbtnMaximize.LinkClicked += lbtnMaximize_LinkClicked;
            lbtnMaximize.MouseLeave += lbtnMaximize_MouseLeave;
            lbtnMaximize.MouseHover += lbtnMaximize_MouseHover;
            picBoxEH.Cursor = Cursors.Hand;
            picBoxEH.Location = new Point(cCaption, 7);
            picBoxEH.Name = "picBoxEH";
            picBoxEH.Size = new Size(20, 20);
            picBoxEH.TabIndex = 91;
            picBoxEH.TabStop = false;
            picBoxEH.Visible = false;
            picBoxEH.Click += picBoxEH_Click;
            lblHeader.Font = new Font("Calibri", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblHeader.ForeColor = Color.FromArgb(0, 148, 255);
            lblHeader.Location = new Point(41, 8);
            lblHeader.Name = "lblHeader";
            lblHeader.Size = new Size(545, 19);
            lblHeader.TabIndex = 88;
            lblHeader.Text = "Remote Backup -DEMO";
            lblHeader.TextAlign = ContentAlignment.MiddleLeft;
            lblHeader.UseMnemonic = false;
            lblHeader.DoubleClick += lblHeader_DoubleClick;
            lblHeader.MouseDown += lblHeader_MouseDown;
            lblHeader.MouseMove += lblHeader_MouseMove;
            lblHeader.MouseUp += lblHeader_MouseUp;
            lblContents.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblContents.ForeColor = SystemColors.MenuText;
            lblContents.Location = new Point(9, 65);
            lblContents.Name = "lblContents";
            lblContents.Size = new Size(593, 23);
            lblContents.TabIndex = 90;
            lblContents.Text = "...";
            ToolStripbtnNewSet.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnNewSet.ImageTransparentColor = Color.Magenta;
            ToolStripbtnNewSet.Name = "ToolStripbtnNewSet";
            ToolStripbtnNewSet.Size = new Size(23, 25);
            ToolStripbtnNewSet.Text = "New Set(From Current)";
            ToolStripbtnNewSet.Click += ToolStripbtnNewSet_Click;
            ToolStripSeparator1.Name = "ToolStripSeparator1";
            ToolStripSeparator1.Size = new Size(6, 28);
            ToolStripbtnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnSave.ImageTransparentColor = Color.Magenta;
            ToolStripbtnSave.Name = "ToolStripbtnSave";
            ToolStripbtnSave.Size = new Size(23, 25);
            ToolStripbtnSave.Text = "Save Current Set";
            ToolStripbtnSave.Click += ToolStripbtnSave_Click;
            ToolStripSeparator2.Name = "ToolStripSeparator2";
            ToolStripSeparator2.Size = new Size(6, 28);
            ToolStripbtnAutoselect.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnAutoselect.Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToolStripbtnAutoselect.ImageTransparentColor = Color.Magenta;
            ToolStripbtnAutoselect.Name = "ToolStripbtnAutoselect";
            ToolStripbtnAutoselect.Size = new Size(23, 25);
            ToolStripbtnAutoselect.Text = "AutoSelect ON/OFF";
            ToolStripSeparator3.Name = "ToolStripSeparator3";
            ToolStripSeparator3.Size = new Size(6, 28);
            ToolStripbtnEditAutoselect.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnEditAutoselect.ImageTransparentColor = Color.Magenta;
            ToolStripbtnEditAutoselect.Name = "ToolStripbtnEditAutoselect";
            ToolStripbtnEditAutoselect.Size = new Size(23, 25);
            ToolStripbtnEditAutoselect.Text = "Edit AutoSelect";
            ToolStripbtnEditAutoselect.Click += ToolStripbtnEditAutoselect_Click;
            ToolStripSeparator4.Name = "ToolStripSeparator4";
            ToolStripSeparator4.Size = new Size(6, 28);
            ToolStripbtnPreferences.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnPreferences.ImageTransparentColor = Color.Magenta;
            ToolStripbtnPreferences.Name = "ToolStripbtnPreferences";
            ToolStripbtnPreferences.Size = new Size(23, 25);
            ToolStripbtnPreferences.Text = "Preferences";
            ToolStripbtnPreferences.Click += ToolStripbtnPreferences_Click;
            ToolStripSeparator5.Name = "ToolStripSeparator5";
            ToolStripSeparator5.Size = new Size(6, 28);
            ToolStripbtnViewDetails.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnViewDetails.ImageTransparentColor = Color.Magenta;
            ToolStripbtnViewDetails.Name = "ToolStripbtnViewDetails";
            ToolStripbtnViewDetails.Size = new Size(23, 25);
            ToolStripbtnViewDetails.Text = "View Details";
            ToolStripbtnViewDetails.Click += ToolStripbtnViewDetails_Click;
            ToolStripSeparator6.Name = "ToolStripSeparator6";
            ToolStripSeparator6.Size = new Size(6, 28);
            ToolStripbtnInclude.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnInclude.ImageTransparentColor = Color.Magenta;
            ToolStripbtnInclude.Name = "ToolStripbtnInclude";
            ToolStripbtnInclude.Size = new Size(23, 25);
            ToolStripbtnInclude.Text = "Include Selected Items";
            ToolStripbtnInclude.Click += ToolStripbtnIncludeSelectedItems_Click;
            ToolStripSeparator7.Name = "ToolStripSeparator7";
            ToolStripSeparator7.Size = new Size(6, 28);
            ToolStripbtnExclude.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnExclude.ImageTransparentColor = Color.Magenta;
            ToolStripbtnExclude.Name = "ToolStripbtnExclude";
            ToolStripbtnExclude.Size = new Size(23, 25);
            ToolStripbtnExclude.Text = "Exclude Selected Items";
            ToolStripbtnExclude.Click += ToolStripbtnExclude_Click;
            ToolStripSeparator8.Name = "ToolStripSeparator8";
            ToolStripSeparator8.Size = new Size(6, 28);
            ToolStripbtnClear.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnClear.ImageTransparentColor = Color.Magenta;
            ToolStripbtnClear.Name = "ToolStripbtnClear";
            ToolStripbtnClear.Size = new Size(23, 25);
            ToolStripbtnClear.Text = "Clear";
            ToolStripbtnClear.ToolTipText = "Clear Selected Items";
            ToolStripbtnClear.Click += ToolStripbtnClear_Click;
            ToolStripSeparator9.Name = "ToolStripSeparator9";
            ToolStripSeparator9.Size = new Size(6, 28);
            ToolStripbtnBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnBack.ImageTransparentColor = Color.Magenta;
            ToolStripbtnBack.Name = "ToolStripbtnBack";
            ToolStripbtnBack.Size = new Size(23, 25);
            ToolStripbtnBack.Text = "Go Back";
            ToolStripbtnBack.Click += ToolStripbtnBack_Click;
            panel5.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel5.BackColor = Color.FromArgb(1, 116, 199);
            panel5.Location = new Point(3, 322);
            panel5.Name = "panel5";
            panel5.Size = new Size(1146, 20);
            panel5.TabIndex = 96;
            statusStripBottom.BackColor = Color.FromArgb(1, 116, 199);
            statusStripBottom.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            statusStripBottom.GripStyle = ToolStripGripStyle.Visible;
            statusStripBottom.Items.AddRange(new ToolStripItem[]
			{
				tlstrpStatusMessage,
				TstrpstsLblSQLInstanceName
			});
            statusStripBottom.Location = new Point(0, 497);
            statusStripBottom.Name = "statusStripBottom";
            statusStripBottom.Size = new Size(961, 22);
            statusStripBottom.SizingGrip = false;
            statusStripBottom.TabIndex = 97;
            statusStripBottom.Text = "statusStrip1";
            tlstrpStatusMessage.ForeColor = Color.White;
            tlstrpStatusMessage.Name = "tlstrpStatusMessage";
            tlstrpStatusMessage.Size = new Size(686, HTBOTTOMRIGHT);
            tlstrpStatusMessage.Spring = true;
            tlstrpStatusMessage.Text = "Loading Files Please Wait...";
            tlstrpStatusMessage.TextAlign = ContentAlignment.MiddleLeft;
            TstrpstsLblSQLInstanceName.DisplayStyle = ToolStripItemDisplayStyle.Text;
            TstrpstsLblSQLInstanceName.ForeColor = Color.White;
            TstrpstsLblSQLInstanceName.Name = "TstrpstsLblSQLInstanceName";
            TstrpstsLblSQLInstanceName.Size = new Size(260, HTBOTTOMRIGHT);
            TstrpstsLblSQLInstanceName.Text = "Database : MS SQL (dbhost.example\\SQL EXPRESS)";
            TstrpstsLblSQLInstanceName.TextAlign = ContentAlignment.MiddleRight;
            folderView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            folderView1.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            folderView1.Location = new Point(-2, -4);
            folderView1.Name = "folderView1";
            folderView1.Size = new Size(170, 453);
            folderView1.TabIndex = 0;
            folderView1.Text = "folderView1";
            folderView1.NodeAdd += folderView1_NodeAdd;
            folderView1.AfterSelect += folderView1_AfterSelect;
            folderView1.CustomContextMenuItemSelect += folderView1_CustomContextMenuItemSelect;
            folderView1.NodeRightClick += folderView1_NodeRightClick;
            folderView1.BeforeSelect += folderView1_BeforeSelect;
            folderView1.BeforeExpand += folderView1_BeforeExpand;
            folderView1.PopupContextMenu += folderView1_PopupContextMenu;
            folderView1.NodeClick += folderView1_NodeClick;
            folderView1.Initialize += folderView1_Initialize;
            folderView1.Click += folderView1_Click;
            folderView1.DoubleClick += folderView1_DoubleClick;
            folderView1.GotFocus += folderView1_GotFocus;
            filevw.AllowFileExecution = false;
            filevw.AllowItemRenaming = false;
            filevw.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            filevw.BackgroundImageLayout = ImageLayout.None;
            filevw.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            filevw.Location = new Point(0, 91);
            filevw.Name = "filevw";
            filevw.Size = new Size(598, 363);
            filevw.TabIndex = 1;
            filevw.Text = "fileView1";
            filevw.ViewStyle = ViewStyles.Details;
            filevw.AfterItemAdd += filevw_AfterItemAdd;
            filevw.BeforeColumnAdd += filevw_BeforeColumnAdd;
            filevw.CustomContextMenuItemSelect += filevw_CustomContextMenuItemSelect;
            filevw.ItemRightClick += filevw_ItemRightClick;
            filevw.CurrentFolderChanged += filevw_CurrentFolderChanged;
            filevw.PopupContextMenu += filevw_PopupContextMenu;
            filevw.Initialize += filevw_Initialize;
            filevw.Click += filevw_Click;
            filevw.DoubleClick += filevw_DoubleClick;
            filevw.GotFocus += filevw_GotFocus;
            toolStripTop.AutoSize = false;
            toolStripTop.BackColor = Color.FromArgb(222, 225, 231);
            toolStripTop.BackgroundImageLayout = ImageLayout.Center;
            toolStripTop.GripStyle = ToolStripGripStyle.Hidden;
            toolStripTop.Items.AddRange(new ToolStripItem[]
			{
				ToolStripbtnNewSet,
				ToolStripSeparator1,
				ToolStripbtnSave,
				ToolStripSeparator2,
				ToolStripbtnAutoselect,
				ToolStripSeparator3,
				ToolStripbtnEditAutoselect,
				ToolStripSeparator4,
				ToolStripbtnPreferences,
				ToolStripSeparator5,
				ToolStripbtnViewDetails,
				ToolStripSeparator6,
				ToolStripbtnInclude,
				ToolStripSeparator7,
				ToolStripbtnExclude,
				ToolStripSeparator8,
				ToolStripbtnClear,
				ToolStripSeparator9,
				ToolStripbtnIncludePermission,
				toolStripSeparator10,
				ToolStripbtnBack,
				toolStripSeparator11,
				ToolStripbtnRefresh
			});
            toolStripTop.Location = new Point(0, 0);
            toolStripTop.Name = "toolStripTop";
            toolStripTop.RenderMode = ToolStripRenderMode.Professional;
            toolStripTop.Size = new Size(598, 28);
            toolStripTop.TabIndex = 0;
            toolStripTop.Text = "ToolStrip1";
            ToolStripbtnIncludePermission.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnIncludePermission.ImageTransparentColor = Color.Magenta;
            ToolStripbtnIncludePermission.Name = "ToolStripbtnIncludePermission";
            ToolStripbtnIncludePermission.Size = new Size(23, 25);
            ToolStripbtnIncludePermission.Text = "Include Selected Permissions";
            ToolStripbtnIncludePermission.Click += ToolStripbtnIncludePermission_Click;
            toolStripSeparator10.Name = "toolStripSeparator10";
            toolStripSeparator10.Size = new Size(6, 28);
            toolStripSeparator11.Name = "toolStripSeparator11";
            toolStripSeparator11.Size = new Size(6, 28);
            ToolStripbtnRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripbtnRefresh.ImageTransparentColor = Color.Magenta;
            ToolStripbtnRefresh.Name = "ToolStripbtnRefresh";
            ToolStripbtnRefresh.Size = new Size(23, 25);
            ToolStripbtnRefresh.Text = "Refresh";
            ToolStripbtnRefresh.Click += ToolStripbtnRefresh_Click;
            spltmaincontainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            spltmaincontainer.BackColor = Color.White;
            spltmaincontainer.BorderStyle = BorderStyle.Fixed3D;
            spltmaincontainer.Location = new Point(178, 38);
            spltmaincontainer.Name = "spltmaincontainer";
            spltmaincontainer.Panel1.Controls.Add(folderView1);
            spltmaincontainer.Panel1.Controls.Add(dTree);
            spltmaincontainer.Panel2.Controls.Add(lblPosistionSet);
            spltmaincontainer.Panel2.Controls.Add(lblLineShape);
            spltmaincontainer.Panel2.Controls.Add(lblScheduleDetails);
            spltmaincontainer.Panel2.Controls.Add(cmbbackupset);
            spltmaincontainer.Panel2.Controls.Add(lblBackupset);
            spltmaincontainer.Panel2.Controls.Add(lblContents);
            spltmaincontainer.Panel2.Controls.Add(filevw);
            spltmaincontainer.Panel2.Controls.Add(toolStripTop);
            spltmaincontainer.Size = new Size(780, 456);
            spltmaincontainer.SplitterDistance = 176;
            spltmaincontainer.SplitterWidth = 2;
            spltmaincontainer.TabIndex = 95;
            spltmaincontainer.SplitterMoved += spltmaincontainer_SplitterMoved;
            dTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dTree.ForeColor = SystemColors.ControlText;
            dTree.LineColor = Color.White;
            dTree.Location = new Point(0, 0);
            dTree.Name = "dTree";
            dTree.Size = new Size(169, 434);
            dTree.TabIndex = 1;
            dTree.Visible = false;
            dTree.AfterCheck += dTree_AfterCheck;
            dTree.NodeMouseClick += dTree_NodeMouseClick;
            dTree.Click += dTree_Click;
            dTree.GotFocus += dTree_GotFocus;
            dTree.MouseMove += dTree_MouseMove;
            dTree.MouseUp += dTree_MouseUp;
            lblPosistionSet.AutoSize = true;
            lblPosistionSet.Location = new Point(400, 118);
            lblPosistionSet.Name = "lblPosistionSet";
            lblPosistionSet.Size = new Size(49, 13);
            lblPosistionSet.TabIndex = 95;
            lblPosistionSet.Text = "Posistion";
            lblLineShape.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblLineShape.BackColor = Color.DarkGray;
            lblLineShape.Location = new Point(1, 59);
            lblLineShape.Name = "lblLineShape";
            lblLineShape.Size = new Size(715, 1);
            lblLineShape.TabIndex = 94;
            lblLineShape.Text = "label1";
            lblScheduleDetails.AutoSize = true;
            lblScheduleDetails.Location = new Point(237, 37);
            lblScheduleDetails.Name = "lblScheduleDetails";
            lblScheduleDetails.Size = new Size(83, 13);
            lblScheduleDetails.TabIndex = 93;
            lblScheduleDetails.Text = "(Schedule : Full)";
            cmbbackupset.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbbackupset.FormattingEnabled = true;
            cmbbackupset.Location = new Point(78, cCaption);
            cmbbackupset.Name = "cmbbackupset";
            cmbbackupset.Size = new Size(153, 21);
            cmbbackupset.TabIndex = 92;
            cmbbackupset.SelectedIndexChanged += cmbbackupset_SelectedIndexChanged;
            cmbbackupset.SelectedValueChanged += cmbbackupset_SelectedValueChanged;
            cmbbackupset.GotFocus += cmbbackupset_GotFocus;
            cmbbackupset.MouseClick += cmbbackupset_MouseClick;
            lblBackupset.AutoSize = true;
            lblBackupset.Location = new Point(9, 37);
            lblBackupset.Name = "lblBackupset";
            lblBackupset.Size = new Size(63, 13);
            lblBackupset.TabIndex = 91;
            lblBackupset.Text = "Backup Set";
            menuStripVertical.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            menuStripVertical.AutoSize = false;
            menuStripVertical.BackColor = Color.FromArgb(222, 225, 231);
            menuStripVertical.BackgroundImageLayout = ImageLayout.Stretch;
            menuStripVertical.Dock = DockStyle.None;
            menuStripVertical.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            menuStripVertical.ImageScalingSize = new Size(cCaption, cCaption);
            menuStripVertical.Items.AddRange(new ToolStripItem[]
			{
				tstriptop,
				mnuSetMenu,
				tstripMediator,
				mnuAutoSelect,
				tstripMid2,
				mnuRunMenu,
				tstripMid3,
				mnuSelectRestore,
				tstripmid4,
				mnuScheduler,
				toolStripMenuItem1,
				mnuView,
				toolStripMenuItem2,
				mnuThreats,
				toolStripMenuItem4,
				mnuHelpMenu,
				toolStripMenuItem3,
				mnuExit,
				mnuOptionsMenu
			});
            menuStripVertical.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            menuStripVertical.Location = new Point(2, 38);
            menuStripVertical.Name = "menuStripVertical";
            menuStripVertical.ShowItemToolTips = true;
            menuStripVertical.Size = new Size(176, 460);
            menuStripVertical.TabIndex = 97;
            tstriptop.Name = "tstriptop";
            tstriptop.Padding = new Padding(4, 20, 4, 0);
            tstriptop.Size = new Size(169, 24);
            mnuSetMenu.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuNewSet,
				mnuSaveSet,
				mnuSaveSetAs,
				mnuRenameSet,
				mnuDeleteSet,
				mnuOneDriveOptions
			});
            mnuSetMenu.Name = "mnuSetMenu";
            mnuSetMenu.Size = new Size(169, 28);
            mnuSetMenu.Text = "BackupSet";
            mnuSetMenu.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuSetMenu.ToolTipText = "BackupSet";
            mnuNewSet.Name = "mnuNewSet";
            mnuNewSet.Size = new Size(246, 28);
            mnuNewSet.Text = "New";
            mnuNewSet.Click += mnuNewSet_Click;
            mnuSaveSet.Name = "mnuSaveSet";
            mnuSaveSet.Size = new Size(246, 28);
            mnuSaveSet.Text = "Save";
            mnuSaveSet.Click += mnuSaveSet_Click;
            mnuSaveSetAs.Name = "mnuSaveSetAs";
            mnuSaveSetAs.Size = new Size(246, 28);
            mnuSaveSetAs.Text = "Save As";
            mnuSaveSetAs.Click += mnuSaveSetAs_Click;
            mnuRenameSet.Name = "mnuRenameSet";
            mnuRenameSet.Size = new Size(246, 28);
            mnuRenameSet.Text = "Rename";
            mnuRenameSet.Click += mnuRenameSet_Click;
            mnuDeleteSet.Name = "mnuDeleteSet";
            mnuDeleteSet.Size = new Size(246, 28);
            mnuDeleteSet.Text = "Delete";
            mnuDeleteSet.Click += mnuDeleteSet_Click;
            mnuOneDriveOptions.Name = "mnuOneDriveOptions";
            mnuOneDriveOptions.Size = new Size(246, 28);
            mnuOneDriveOptions.Text = "OneDrive Options";
            mnuOneDriveOptions.Click += mnuOneDriveOptions_Click;
            tstripMediator.Name = "tstripMediator";
            tstripMediator.Padding = new Padding(4, 1, 4, 0);
            tstripMediator.Size = new Size(169, 5);
            mnuAutoSelect.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuSchedule,
				mnuAutoSelectToggle,
				mnuGlobalFilter
			});
            mnuAutoSelect.Name = "mnuAutoSelect";
            mnuAutoSelect.Size = new Size(169, 28);
            mnuAutoSelect.Text = "Schedule";
            mnuAutoSelect.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuAutoSelect.ToolTipText = "Schedule";
            mnuSchedule.Name = "mnuSchedule";
            mnuSchedule.Size = new Size(268, 28);
            mnuSchedule.Text = "&Backup Schedule ...";
            mnuSchedule.Click += mnuSchedule_Click;
            mnuAutoSelectToggle.Name = "mnuAutoSelectToggle";
            mnuAutoSelectToggle.Size = new Size(268, 28);
            mnuAutoSelectToggle.Text = "AutoSelect &On/Off";
            mnuAutoSelectToggle.Click += mnuAutoSelectToggle_Click;
            mnuGlobalFilter.Name = "mnuGlobalFilter";
            mnuGlobalFilter.Size = new Size(268, 28);
            mnuGlobalFilter.Text = "&Edit AutoSelect ...";
            mnuGlobalFilter.Click += mnuGlobalFilter_Click;
            tstripMid2.BackColor = Color.FromArgb(222, 225, 231);
            tstripMid2.Name = "tstripMid2";
            tstripMid2.Padding = new Padding(4, 25, 4, 0);
            tstripMid2.Size = new Size(169, 29);
            mnuRunMenu.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuRunSchedule,
				mnuRunNow,
				mnuLocal,
				mnuResumeLast,
				mnuCancelLast,
				mnuSynch,
				mnuTC2
			});
            mnuRunMenu.Name = "mnuRunMenu";
            mnuRunMenu.Size = new Size(169, 28);
            mnuRunMenu.Text = "Run BackupSet";
            mnuRunMenu.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuRunMenu.ToolTipText = "Run BackupSet";
            mnuRunSchedule.Name = "mnuRunSchedule";
            mnuRunSchedule.Size = new Size(286, 28);
            mnuRunSchedule.Text = "Run &Schedule";
            mnuRunNow.Name = "mnuRunNow";
            mnuRunNow.Size = new Size(286, 28);
            mnuRunNow.Text = "Run &Now";
            mnuRunNow.Click += mnuRunNow_Click;
            mnuLocal.Name = "mnuLocal";
            mnuLocal.Size = new Size(286, 28);
            mnuLocal.Text = "&Copy to Disk";
            mnuLocal.Click += mnuLocal_Click;
            mnuResumeLast.Name = "mnuResumeLast";
            mnuResumeLast.Size = new Size(286, 28);
            mnuResumeLast.Text = "Resume &Last";
            mnuResumeLast.Click += mnuResumeLast_Click;
            mnuCancelLast.Name = "mnuCancelLast";
            mnuCancelLast.Size = new Size(286, 28);
            mnuCancelLast.Text = "C&ancel Last";
            mnuCancelLast.Click += mnuCancelLast_Click;
            mnuSynch.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuRunSynch0,
				mnuRunSynch1,
				mnuRunSynch2
			});
            mnuSynch.Enabled = false;
            mnuSynch.Name = "mnuSynch";
            mnuSynch.Size = new Size(286, 28);
            mnuSynch.Text = "&Synchronize to Server";
            mnuRunSynch0.Name = "mnuRunSynch0";
            mnuRunSynch0.Size = new Size(294, 28);
            mnuRunSynch0.Text = "Synchronize (Report)";
            mnuRunSynch0.Click += mnuRunSynch0_Click;
            mnuRunSynch1.Name = "mnuRunSynch1";
            mnuRunSynch1.Size = new Size(294, 28);
            mnuRunSynch1.Text = "Synchronize (Update)";
            mnuRunSynch1.Click += mnuRunSynch1_Click;
            mnuRunSynch2.Name = "mnuRunSynch2";
            mnuRunSynch2.Size = new Size(294, 28);
            mnuRunSynch2.Text = "Synchronize (Recover)";
            mnuRunSynch2.Click += mnuRunSynch2_Click;
            mnuTC2.Name = "mnuTC2";
            mnuTC2.Size = new Size(286, 28);
            mnuTC2.Text = "&Test Connection";
            mnuTC2.Click += mnuTC2_Click;
            tstripMid3.Name = "tstripMid3";
            tstripMid3.Padding = new Padding(4, 1, 4, 0);
            tstripMid3.Size = new Size(169, 5);
            mnuSelectRestore.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuSelectiveRestore,
				mnuRestoreAll
			});
            mnuSelectRestore.Name = "mnuSelectRestore";
            mnuSelectRestore.Size = new Size(169, 28);
            mnuSelectRestore.Text = "Restore";
            mnuSelectRestore.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuSelectRestore.ToolTipText = "Restore";
            mnuSelectiveRestore.Name = "mnuSelectiveRestore";
            mnuSelectiveRestore.Size = new Size(243, 28);
            mnuSelectiveRestore.Text = "Selective Restore";
            mnuSelectiveRestore.ToolTipText = "Selective Restore";
            mnuSelectiveRestore.Click += mnuSelectiveRestore_Click;
            mnuRestoreAll.Name = "mnuRestoreAll";
            mnuRestoreAll.Size = new Size(243, 28);
            mnuRestoreAll.Text = "Restore All";
            mnuRestoreAll.ToolTipText = "Restore All";
            mnuRestoreAll.Click += mnuRestoreAll_Click;
            tstripmid4.BackColor = Color.FromArgb(222, 225, 231);
            tstripmid4.Name = "tstripmid4";
            tstripmid4.Padding = new Padding(4, 25, 4, 0);
            tstripmid4.Size = new Size(169, 29);
            mnuScheduler.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuPreferences,
				mnuChangeKey,
				mnuLocalMirror,
				mnuCloudServicesOptions,
				mnuDelete,
				mnuConvertDB,
				mnuSendDiagnostics,
				networkDrivesToolStripMenuItem,
				mnuSimple,
				mnuOneDrive
			});
            mnuScheduler.Name = "mnuScheduler";
            mnuScheduler.Size = new Size(169, 28);
            mnuScheduler.Text = "Options";
            mnuScheduler.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuScheduler.ToolTipText = "Options";
            mnuPreferences.Name = "mnuPreferences";
            mnuPreferences.Size = new Size(360, 28);
            mnuPreferences.Text = "&Preferences ...";
            mnuPreferences.Click += mnuPreferences_Click;
            mnuChangeKey.Name = "mnuChangeKey";
            mnuChangeKey.Size = new Size(360, 28);
            mnuChangeKey.Text = "Print Disaster Recovery Info ...";
            mnuChangeKey.Click += mnuChangeKey_Click;
            mnuLocalMirror.Name = "mnuLocalMirror";
            mnuLocalMirror.Size = new Size(360, 28);
            mnuLocalMirror.Text = "Local &Mirror Options";
            mnuLocalMirror.Click += mnuLocalMirror_Click;
            mnuCloudServicesOptions.Name = "mnuCloudServicesOptions";
            mnuCloudServicesOptions.Size = new Size(360, 28);
            mnuCloudServicesOptions.Text = "&Cloud Backup Options";
            mnuCloudServicesOptions.Click += mnuCloudServicesOptions_Click;
            mnuDelete.Name = "mnuDelete";
            mnuDelete.Size = new Size(360, 28);
            mnuDelete.Text = "&Delete Files from Server ...";
            mnuDelete.Click += mnuDelete_Click;
            mnuConvertDB.Name = "mnuConvertDB";
            mnuConvertDB.Size = new Size(360, 28);
            mnuConvertDB.Text = "&Convert Database to SQL";
            mnuConvertDB.Click += mnuConvertDB_Click;
            mnuSendDiagnostics.Name = "mnuSendDiagnostics";
            mnuSendDiagnostics.Size = new Size(360, 28);
            mnuSendDiagnostics.Text = "Send Diagnostics";
            mnuSendDiagnostics.Click += mnuSendDiagnostics_Click;
            networkDrivesToolStripMenuItem.Name = "networkDrivesToolStripMenuItem";
            networkDrivesToolStripMenuItem.Size = new Size(360, 28);
            networkDrivesToolStripMenuItem.Text = "Network Drives";
            networkDrivesToolStripMenuItem.Click += networkDrivesToolStripMenuItem_Click;
            mnuSimple.Name = "mnuSimple";
            mnuSimple.Size = new Size(360, 28);
            mnuSimple.Text = "&Switch to Simple Interface";
            mnuSimple.Click += mnuSimple_Click;
            mnuOneDrive.Name = "mnuOneDrive";
            mnuOneDrive.Size = new Size(360, 28);
            mnuOneDrive.Text = "&OneDrive Options";
            mnuOneDrive.Visible = false;
            mnuOneDrive.Click += mnuOneDrive_Click;
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Padding = new Padding(4, 1, 4, 0);
            toolStripMenuItem1.Size = new Size(169, 5);
            mnuView.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuViewUTypes,
				logsToolStripMenuItem,
				mnuSessionLog,
				mnuBackupLogs,
				mnuRestoreLog,
				logsSeparator,
				mnuClearSLog,
				mnuLogFolder
			});
            mnuView.Name = "mnuView";
            mnuView.Size = new Size(169, 28);
            mnuView.Text = "Log Settings";
            mnuView.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuView.ToolTipText = "Log Details";
            mnuViewUTypes.Name = "mnuViewUTypes";
            mnuViewUTypes.Size = new Size(250, 28);
            mnuViewUTypes.Text = "&User Types";
            logsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
			{
				sessionLogToolStripMenuItem,
				backupLogToolStripMenuItem,
				restoreLogToolStripMenuItem,
				clearSessionLogToolStripMenuItem,
				viewEditLogFolderToolStripMenuItem
			});
            logsToolStripMenuItem.Name = "logsToolStripMenuItem";
            logsToolStripMenuItem.Size = new Size(250, 28);
            logsToolStripMenuItem.Text = "Logs";
            sessionLogToolStripMenuItem.Name = "sessionLogToolStripMenuItem";
            sessionLogToolStripMenuItem.Size = new Size(276, 28);
            sessionLogToolStripMenuItem.Text = "Session Log";
            sessionLogToolStripMenuItem.Click += sessionLogToolStripMenuItem_Click;
            backupLogToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
			{
				log1ToolStripMenuItem,
				log2ToolStripMenuItem,
				log3ToolStripMenuItem,
				moreLogsToolStripMenuItem
			});
            backupLogToolStripMenuItem.Name = "backupLogToolStripMenuItem";
            backupLogToolStripMenuItem.Size = new Size(276, 28);
            backupLogToolStripMenuItem.Text = "Backup Logs";
            log1ToolStripMenuItem.Name = "log1ToolStripMenuItem";
            log1ToolStripMenuItem.Size = new Size(197, 28);
            log1ToolStripMenuItem.Text = "Log 1";
            log1ToolStripMenuItem.Click += log1ToolStripMenuItem_Click;
            log2ToolStripMenuItem.Name = "log2ToolStripMenuItem";
            log2ToolStripMenuItem.Size = new Size(197, 28);
            log2ToolStripMenuItem.Text = "Log 2";
            log2ToolStripMenuItem.Click += log2ToolStripMenuItem_Click;
            log3ToolStripMenuItem.Name = "log3ToolStripMenuItem";
            log3ToolStripMenuItem.Size = new Size(197, 28);
            log3ToolStripMenuItem.Text = "Log 3";
            log3ToolStripMenuItem.Click += log3ToolStripMenuItem_Click;
            moreLogsToolStripMenuItem.Name = "moreLogsToolStripMenuItem";
            moreLogsToolStripMenuItem.Size = new Size(197, 28);
            moreLogsToolStripMenuItem.Text = "More Logs...";
            moreLogsToolStripMenuItem.Click += mnuMoreLogs_Click;
            restoreLogToolStripMenuItem.Name = "restoreLogToolStripMenuItem";
            restoreLogToolStripMenuItem.Size = new Size(276, 28);
            restoreLogToolStripMenuItem.Text = "Restore Log";
            restoreLogToolStripMenuItem.Click += restoreLogToolStripMenuItem_Click;
            clearSessionLogToolStripMenuItem.Name = "clearSessionLogToolStripMenuItem";
            clearSessionLogToolStripMenuItem.Size = new Size(276, 28);
            clearSessionLogToolStripMenuItem.Text = "Clear Session Log";
            clearSessionLogToolStripMenuItem.Click += clearSessionLogToolStripMenuItem_Click;
            viewEditLogFolderToolStripMenuItem.Name = "viewEditLogFolderToolStripMenuItem";
            viewEditLogFolderToolStripMenuItem.Size = new Size(276, 28);
            viewEditLogFolderToolStripMenuItem.Text = "View/Edit Log Folder";
            viewEditLogFolderToolStripMenuItem.Click += viewEditLogFolderToolStripMenuItem_Click;
            mnuSessionLog.Name = "mnuSessionLog";
            mnuSessionLog.Size = new Size(250, 28);
            mnuSessionLog.Text = "Session &Log";
            mnuSessionLog.Click += mnuSessionLog_Click;
            mnuBackupLogs.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnubackupLog1,
				mnubackupLog2,
				mnubackupLog3,
				mnuMoreLogs
			});
            mnuBackupLogs.Name = "mnuBackupLogs";
            mnuBackupLogs.Size = new Size(250, 28);
            mnuBackupLogs.Text = "Backup Logs";
            mnubackupLog1.Name = "mnubackupLog1";
            mnubackupLog1.Size = new Size(203, 28);
            mnubackupLog1.Text = "LOG1";
            mnubackupLog1.Click += mnubackupLog1_Click_1;
            mnubackupLog2.Name = "mnubackupLog2";
            mnubackupLog2.Size = new Size(203, 28);
            mnubackupLog2.Text = "LOG2";
            mnubackupLog2.Click += mnubackupLog2_Click_1;
            mnubackupLog3.Name = "mnubackupLog3";
            mnubackupLog3.Size = new Size(203, 28);
            mnubackupLog3.Text = "LOG3";
            mnubackupLog3.Click += mnubackupLog3_Click_1;
            mnuMoreLogs.Name = "mnuMoreLogs";
            mnuMoreLogs.Size = new Size(203, 28);
            mnuMoreLogs.Text = "More Logs ...";
            mnuMoreLogs.Click += mnuMoreLogs_Click;
            mnuRestoreLog.Name = "mnuRestoreLog";
            mnuRestoreLog.Size = new Size(250, 28);
            mnuRestoreLog.Text = "Restore Log";
            mnuRestoreLog.Click += mnuRestoreLog_Click;
            logsSeparator.Name = "logsSeparator";
            logsSeparator.Size = new Size(247, 6);
            mnuClearSLog.Name = "mnuClearSLog";
            mnuClearSLog.Size = new Size(250, 28);
            mnuClearSLog.Text = "C&lear Session Log";
            mnuClearSLog.Click += mnuClearSLog_Click;
            mnuLogFolder.Name = "mnuLogFolder";
            mnuLogFolder.Size = new Size(250, 28);
            mnuLogFolder.Text = "Log Settings";
            mnuLogFolder.Click += mnuLogFolder_Click;
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new Size(169, 4);
            mnuThreats.Name = "mnuThreats";
            mnuThreats.Size = new Size(169, 28);
            mnuThreats.Text = "Threat Analysis";
            mnuThreats.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuThreats.ToolTipText = "Threat Analysis";
            mnuThreats.Click += mnuThreats_Click;
            toolStripMenuItem4.Name = "toolStripMenuItem4";
            toolStripMenuItem4.Padding = new Padding(4, 25, 4, 0);
            toolStripMenuItem4.Size = new Size(169, 29);
            mnuHelpMenu.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuHelpSelect,
				mnuConfigureupdates,
				mnuPrintForm,
				mnuHelpAbout
			});
            mnuHelpMenu.Name = "mnuHelpMenu";
            mnuHelpMenu.Size = new Size(169, 28);
            mnuHelpMenu.Text = "Information";
            mnuHelpMenu.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuHelpMenu.ToolTipText = "Information";
            mnuHelpMenu.Click += mnuHelpMenu_Click;
            mnuHelpSelect.Name = "mnuHelpSelect";
            mnuHelpSelect.Size = new Size(336, 28);
            mnuHelpSelect.Text = "&Help ...";
            mnuConfigureupdates.Name = "mnuConfigureupdates";
            mnuConfigureupdates.Size = new Size(336, 28);
            mnuConfigureupdates.Text = "Configure updates";
            mnuPrintForm.Name = "mnuPrintForm";
            mnuPrintForm.Size = new Size(336, 28);
            mnuPrintForm.Text = "Print Disaster Recovery Info";
            mnuPrintForm.Click += mnuChangeKey_Click;
            mnuHelpAbout.Name = "mnuHelpAbout";
            mnuHelpAbout.Size = new Size(336, 28);
            mnuHelpAbout.Text = "&About ...";
            mnuHelpAbout.Click += mnuHelpAbout_Click;
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            toolStripMenuItem3.Padding = new Padding(4, 1, 4, 0);
            toolStripMenuItem3.Size = new Size(169, 5);
            mnuExit.Name = "mnuExit";
            mnuExit.Size = new Size(169, 28);
            mnuExit.Text = "Exit";
            mnuExit.TextImageRelation = TextImageRelation.ImageAboveText;
            mnuExit.ToolTipText = "Exit";
            mnuExit.Click += mnuExit_Click;
            mnuOptionsMenu.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuPreferences1,
				mnuChangeKey1,
				mnuDelete1,
				mnuLocalMirror1,
				mnuCloudServicesOptions1,
				mnuSimple1,
				mnuPlugins,
				mnuConvertDB1
			});
            mnuOptionsMenu.Name = "mnuOptionsMenu";
            mnuOptionsMenu.Size = new Size(169, 4);
            mnuOptionsMenu.ToolTipText = "Options";
            mnuPreferences1.Name = "mnuPreferences1";
            mnuPreferences1.Size = new Size(360, 28);
            mnuPreferences1.Text = "&Preferences ...";
            mnuChangeKey1.Name = "mnuChangeKey1";
            mnuChangeKey1.Size = new Size(360, 28);
            mnuChangeKey1.Text = "Print Disaster Recovery Info ...";
            mnuChangeKey1.Click += mnuChangeKey_Click;
            mnuDelete1.Name = "mnuDelete1";
            mnuDelete1.Size = new Size(360, 28);
            mnuDelete1.Text = "&Delete Files from Server ...";
            mnuLocalMirror1.Name = "mnuLocalMirror1";
            mnuLocalMirror1.Size = new Size(360, 28);
            mnuLocalMirror1.Text = "Local &Mirror Options";
            mnuCloudServicesOptions1.Name = "mnuCloudServicesOptions1";
            mnuCloudServicesOptions1.Size = new Size(360, 28);
            mnuCloudServicesOptions1.Text = "&Cloud Backup Options";
            mnuSimple1.Name = "mnuSimple1";
            mnuSimple1.Size = new Size(360, 28);
            mnuSimple1.Text = "&Switch to Simple Interface";
            mnuPlugins.Name = "mnuPlugins";
            mnuPlugins.Size = new Size(360, 28);
            mnuPlugins.Text = "&Plug-ins";
            mnuConvertDB1.Name = "mnuConvertDB1";
            mnuConvertDB1.Size = new Size(360, 28);
            mnuConvertDB1.Text = "&Convert Database to SQL";
            tmrMain.Interval = 1000;
            tmrMain.Tick += tmrMain_Tick;
            mnuselect.Items.AddRange(new ToolStripItem[]
			{
				mnuInclude,
				mnuExclude,
				mnuClear,
				mnuIncludePermission,
				mnuProperties,
				mnuselectsep1,
				mnuSetArchiveFlag,
				mnuResetArchive,
				mnuSetModDateTime,
				mnuClearAll,
				mnusqledit,
				mnusqlconnect,
				mnusqldisconnect,
				mnuAddBackupItem,
				mnuAddSite,
				mnuAdmin,
				mnuselectsep2,
				mnuSelectAS
			});
            mnuselect.Name = "mnuselect";
            mnuselect.Size = new Size(201, 368);
            mnuInclude.Name = "mnuInclude";
            mnuInclude.Size = new Size(200, 22);
            mnuInclude.Text = "Include";
            mnuInclude.Click += mnuInclude_Click;
            mnuExclude.Name = "mnuExclude";
            mnuExclude.Size = new Size(200, 22);
            mnuExclude.Text = "Exclude";
            mnuExclude.Click += mnuExclude_Click;
            mnuClear.Name = "mnuClear";
            mnuClear.Size = new Size(200, 22);
            mnuClear.Text = "Clear";
            mnuClear.Click += mnuClear_Click;
            mnuIncludePermission.Name = "mnuIncludePermission";
            mnuIncludePermission.Size = new Size(200, 22);
            mnuIncludePermission.Text = "Include Permissions";
            mnuIncludePermission.Click += mnuIncludePermission_Click;
            mnuProperties.Name = "mnuProperties";
            mnuProperties.Size = new Size(200, 22);
            mnuProperties.Text = "Properties";
            mnuProperties.Click += mnuProperties_Click;
            mnuselectsep1.Name = "mnuselectsep1";
            mnuselectsep1.Size = new Size(197, 6);
            mnuSetArchiveFlag.Name = "mnuSetArchiveFlag";
            mnuSetArchiveFlag.Size = new Size(200, 22);
            mnuSetArchiveFlag.Text = "Set Archive Flag";
            mnuSetArchiveFlag.Click += mnuSetArchiveFlag_Click;
            mnuResetArchive.Name = "mnuResetArchive";
            mnuResetArchive.Size = new Size(200, 22);
            mnuResetArchive.Text = "R&emove Archive Flag";
            mnuResetArchive.Click += mnuResetArchive_Click;
            mnuSetModDateTime.Name = "mnuSetModDateTime";
            mnuSetModDateTime.Size = new Size(200, 22);
            mnuSetModDateTime.Text = "Set Modified Date/Time";
            mnuSetModDateTime.Click += mnuSetModDateTime_Click;
            mnuClearAll.Name = "mnuClearAll";
            mnuClearAll.Size = new Size(200, 22);
            mnuClearAll.Text = "Clear All Settings";
            mnuClearAll.Click += mnuClearAll_Click;
            mnusqledit.Name = "mnusqledit";
            mnusqledit.Size = new Size(200, 22);
            mnusqledit.Text = "Edit &Parameters";
            mnusqledit.Click += mnusqledit_Click;
            mnusqlconnect.Name = "mnusqlconnect";
            mnusqlconnect.Size = new Size(200, 22);
            mnusqlconnect.Text = "Con&nect";
            mnusqlconnect.Click += mnusqlconnect_Click;
            mnusqldisconnect.Name = "mnusqldisconnect";
            mnusqldisconnect.Size = new Size(200, 22);
            mnusqldisconnect.Text = "&Disconnect";
            mnusqldisconnect.Click += mnusqldisconnect_Click;
            mnuAddBackupItem.Name = "mnuAddBackupItem";
            mnuAddBackupItem.Size = new Size(200, 22);
            mnuAddBackupItem.Text = "Add Backup Item";
            mnuAddSite.Name = "mnuAddSite";
            mnuAddSite.Size = new Size(200, 22);
            mnuAddSite.Text = "Add Site Collection";
            mnuAdmin.Name = "mnuAdmin";
            mnuAdmin.Size = new Size(200, 22);
            mnuAdmin.Text = "Set Admin Credentials";
            mnuselectsep2.Name = "mnuselectsep2";
            mnuselectsep2.Size = new Size(197, 6);
            mnuSelectAS.DropDownItems.AddRange(new ToolStripItem[]
			{
				mnuSelectASInc,
				mnuSelectASExl,
				mnuSelectASClr,
				mnuselectsep3,
				mnuASUser,
				mnuASUserDel
			});
            mnuSelectAS.Name = "mnuSelectAS";
            mnuSelectAS.Size = new Size(200, 22);
            mnuSelectAS.Text = "&Auto-Select";
            mnuSelectASInc.Name = "mnuSelectASInc";
            mnuSelectASInc.Size = new Size(164, 22);
            mnuSelectASInc.Text = "&Include";
            mnuSelectASInc.Click += mnuSelectASInc_Click;
            mnuSelectASExl.Name = "mnuSelectASExl";
            mnuSelectASExl.Size = new Size(164, 22);
            mnuSelectASExl.Text = "&Exclude";
            mnuSelectASExl.Click += mnuSelectASExl_Click;
            mnuSelectASClr.Name = "mnuSelectASClr";
            mnuSelectASClr.Size = new Size(164, 22);
            mnuSelectASClr.Text = "&Clear";
            mnuSelectASClr.Click += mnuSelectASClr_Click;
            mnuselectsep3.Name = "mnuselectsep3";
            mnuselectsep3.Size = new Size(WM_NCLBUTTONDOWN, 6);
            mnuASUser.Name = "mnuASUser";
            mnuASUser.Size = new Size(164, 22);
            mnuASUser.Text = "&Edit User-Type";
            mnuASUser.Click += mnuASUser_Click;
            mnuASUserDel.Name = "mnuASUserDel";
            mnuASUserDel.Size = new Size(164, 22);
            mnuASUserDel.Text = "Delete User-Type";
            mnuASUserDel.Click += mnuASUserDel_Click;
            imgExchList.TransparentColor = Color.Transparent;
            imgExchList.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16) });
            imgExchList.Images.SetKeyName(0, "server.ico");
            imgExchList.Images.SetKeyName(1, "public folders.ico");
            imgExchList.Images.SetKeyName(2, "addresslist.ico");
            imgExchList.Images.SetKeyName(3, "mailboxes.ico");
            imgExchList.Images.SetKeyName(4, "public folder.ico");
            imgExchList.Images.SetKeyName(5, "mailbox.ico");
            imgExchList.Images.SetKeyName(6, "error.ico");
            imageL.ColorDepth = ColorDepth.Depth8Bit;
            imageL.ImageSize = new Size(16, 16);
            imageL.TransparentColor = Color.Transparent;
            dTreeMenu.Items.AddRange(new ToolStripItem[]
			{
				dTreeMenuInclude,
				dTreeMenuClear
			});
            dTreeMenu.Name = "dTreeMenu";
            dTreeMenu.Size = new Size(114, 48);
            dTreeMenuInclude.Name = "dTreeMenuInclude";
            dTreeMenuInclude.Size = new Size(113, 22);
            dTreeMenuInclude.Text = "Include";
            dTreeMenuInclude.Click += dTreeMenuInclude_Click;
            dTreeMenuClear.Name = "dTreeMenuClear";
            dTreeMenuClear.Size = new Size(113, 22);
            dTreeMenuClear.Text = "Clear";
            dTreeMenuClear.Click += dTreeMenuClear_Click;
            mnuTop.Items.AddRange(new ToolStripItem[]
			{
				mnuTopRestore,
				mnuTopMinimize,
				mnuTopMaximize,
				mnuTopClose
			});
            mnuTop.Name = "mnuTop";
            mnuTop.Size = new Size(151, 92);
            mnuTopRestore.Name = "mnuTopRestore";
            mnuTopRestore.Size = new Size(150, 22);
            mnuTopRestore.Text = "Restore";
            mnuTopRestore.Click += mnuTopRestore_Click;
            mnuTopMinimize.Name = "mnuTopMinimize";
            mnuTopMinimize.Size = new Size(150, 22);
            mnuTopMinimize.Text = "Minimize";
            mnuTopMinimize.Click += mnuTopMinimize_Click;
            mnuTopMaximize.Name = "mnuTopMaximize";
            mnuTopMaximize.Size = new Size(150, 22);
            mnuTopMaximize.Text = "Maximize";
            mnuTopMaximize.Click += mnuTopMaximize_Click;
            mnuTopClose.Name = "mnuTopClose";
            mnuTopClose.Size = new Size(150, 22);
            mnuTopClose.Text = "Close    Alt+F4";
            mnuTopClose.Click += mnuTopClose_Click;
            pnlMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pnlMain.Controls.Add(pnltopPanel);
            pnlMain.Controls.Add(spltmaincontainer);
            pnlMain.Controls.Add(statusStripBottom);
            pnlMain.Controls.Add(menuStripVertical);
            pnlMain.Location = new Point(3, 5);
            pnlMain.Name = "pnlMain";
            pnlMain.Size = new Size(961, 519);
            pnlMain.TabIndex = 98;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(1, 116, 199);
            ClientSize = new Size(966, 531);
            ControlBox = false;
            Controls.Add(pnlMain);
            FormBorderStyle = FormBorderStyle.None;
            KeyPreview = true;
            Name = "frmRbclient";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Rbclient";
            Activated += frmRbclient_Activated;
            FormClosing += frmRbclient_FormClosing;
            FormClosed += frmRbclient_FormClosed;
            Load += frmRbclient_Load;
            ResizeEnd += frmRbclient_ResizeEnd;
            KeyUp += frmRbclient_KeyUp;
            MouseDown += frmRbclient_MouseDown;
            MouseMove += frmRbclient_MouseMove;
            MouseUp += frmRbclient_MouseUp;
            pnltopPanel.ResumeLayout(false);
            pnltopPanel.PerformLayout();
            ((ISupportInitialize)(pictureBoxIcon)).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)(picBoxEH_Alert)).EndInit();
            ((ISupportInitialize)(picBoxEH)).EndInit();
            statusStripBottom.ResumeLayout(false);
            statusStripBottom.PerformLayout();
            toolStripTop.ResumeLayout(false);
            toolStripTop.PerformLayout();
            spltmaincontainer.Panel1.ResumeLayout(false);
            spltmaincontainer.Panel2.ResumeLayout(false);
            spltmaincontainer.Panel2.PerformLayout();
            ((ISupportInitialize)(spltmaincontainer)).EndInit();
            spltmaincontainer.ResumeLayout(false);
            menuStripVertical.ResumeLayout(false);
            menuStripVertical.PerformLayout();
            mnuselect.ResumeLayout(false);
            dTreeMenu.ResumeLayout(false);
            mnuTop.ResumeLayout(false);
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            ResumeLayout(false);
        }
	}
}
