/*
 * Builds and runs the single window of an auto-reclosing helper. The window holds a
 * building-blocks settings grid and an init/block signals grid. A tab control shows six simulation
 * trigger buttons beside a simulation graph on one page, and initiation and blocking charts on the
 * other; a comment box sits below. Every input change funnels into valuesChanged, which rereads
 * both grids, the shot-jump check box and the shared simulationInitButtonStates array and reruns
 * the graph and both charts. Samples are binary files in a Samples folder, written by saveSample
 * and read back by openSampleFile in the same field order. Printing is a seven-stage sequence kept
 * in printCounter and printerInited across PrintPage calls, and column header comments persist in
 * a SavedSettings file that is read at startup and written on Dispose.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /**
     * MainForm extends the Form class. The MainForm class represents the main form of the AutoReclosingHelp application.
     */
    public class MainForm : Form
    {
        /// <summary>
        /// Upper bound for the form width; a narrower working area gives the form the full
        /// working-area width instead, and Form_Load uses this value to decide whether to offset
        /// the window horizontally.
        /// </summary>
        private const int MAX_WINDOW_WIDTH = 740;
        private const int MARGIN_WIDTH = 10;
        private const int MARGIN_HEIGHT = 10;
        /// <summary>
        /// Vertical gap in page units left after each printed section, except the blocking chart,
        /// which is followed by a fixed 100.
        /// </summary>
        private const float SPACE_BETWEEN_PRINT_CONTROLS = 50;
        /// <summary>
        /// Page margin on all four sides; PrintDocument margins are in hundredths of an inch, so 75
        /// gives three quarters of an inch.
        /// </summary>
        private const int PRINT_MARGIN = 75;

        // USER INTERFACE ATTRIBUTES ***********************************************************************************

        private MainMenu mainMenu;
        /// <summary>
        /// Kept as fields because setSamplesToMenu refills openSamplesMenuItem and enables or
        /// disables deleteMenuItem, and alwaysOnTop_Click flips the check mark of
        /// alwaysOnTopMenuItem.
        /// </summary>
        private MenuItem openSamplesMenuItem;
        private MenuItem deleteMenuItem;
        private MenuItem alwaysOnTopMenuItem;

        private InitBlockSettingsChart initSettingsChart;
        private Label initSettingsLabel;
        private string[] initSettingsRowCaptions;
        /// <summary>
        /// Seven captions: index 0 is the first grid column, and indexes 1 to 6 name the six signal
        /// columns that also label the simulation buttons and the rows of both charts.
        /// </summary>
        private string[] initSettingsColumnCaptions;
        /// <summary>
        /// Six tooltips, one per signal column 1 to 6; they are also shown on the simulation
        /// buttons and passed to both charts.
        /// </summary>
        private string[] initSettingsColumnHeaderTooltips;

        private BuildingBlocksSettingsChart buildingBlocksSettingsChart;
        private Label buildingBlocksSettingsLabel;
        private string[] buildingBlockSettingsColumnCaptions;
        private string[] buildingBlockSettingsRowCaptions;

        private CheckBox allowShotJumpCheckBox;

        private SimulationGraphPanel simulationGraphPanel;
        /// <summary>
        /// Shared state with one flag per simulation button, refreshed from the buttons on each
        /// click and on sample open, and handed to the graph panel and both charts whenever the
        /// simulation is rerun.
        /// </summary>
        private bool[] simulationInitButtonStates;
        private CheckBox[] simulationInitButtons;
        private ToolTip simulationInitButtonsToolTip;

        private TabControl simulationTab;
        private TabPage simulationPanelTabPage;
        private TabPage chartsTabPage;

        private InitiationBlockingChart initiationChart;
        private InitiationBlockingChart blockingChart;
        private Label initiationChartLabel;
        private Label blockingChartLabel;
        /// <summary>
        /// Five column captions shared by the initiation and blocking charts; the row captions of
        /// both are copies of init settings captions 1 to 6.
        /// </summary>
        private string[] initiationAndBlockingChartColumnCaptions;
        private string[] initiationChartRowCaptions;
        private string[] blockingChartRowCaptions;

        private GroupBox commentBox;
        private TextBox commentTextBox;

        private ToolStrip toolBar;
        private ToolStripButton newButton;

        private ToolStripDropDownButton openSamplesDropDownButton;
        /// <summary>
        /// Set by sampleMenuItem_MouseUp on a right click and read by
        /// deleteSampleFromDropDown_Click to find which drop-down entry, and the menu-bar entry at
        /// the same index, to delete.
        /// </summary>
        private int openSamplesButtonIndexInToolbar;
        private int sampleMenuItemSelectedToBeRemoved;
        private ContextMenu deleteSampleContextMenu;
        private MenuItem deleteSampleMenuItem;
        private ToolStripButton saveSampleButton;
        private ToolStripButton printButton;
        private ToolStripButton gettingStartedButton;
        /// <summary>
        /// Colours that show whether a simulation button is checked; they are applied on click and
        /// on sample open and copied into the printout.
        /// </summary>
        private Color simulationButtonUncheckedBackColor;
        private Color simulationButtonCheckedBackColor;

        /// <summary>
        /// Full computed height of the form, set in the constructor and used by Form_Load for
        /// vertical placement.
        /// </summary>
        private int maxWindowHeight;
        private string applicationFolder;
        private string samplesFolder;
        private string savedSettingsFolder;
        private string savedCommentsFile;
        /// <summary>
        /// Empty until a sample is opened or saved without error; it is offered to SaveSampleDialog
        /// as the default name.
        /// </summary>
        private string lastOpenedSampleName; // Needed for saving samples.
        private ResourceManager resourceManager;

        // PRINTING ATTRIBUTES *****************************************************************************************

        private PrintDocument printDocument;
        /// <summary>
        /// One printer object per grid stage, kept across PrintPage calls so a grid split over
        /// several pages continues where it stopped.
        /// </summary>
        private DataGridViewPrinter dataGridViewPrinter;
        private TextBoxPrinter textBoxPrinter;
        /// <summary>
        /// Print stage index: 0 building-blocks grid, 1 init settings grid, 2 shot-jump check box,
        /// 3 simulation panel, 4 initiation chart, 5 blocking chart, 6 comment text; 7 means
        /// finished.
        /// </summary>
        private int printCounter;
        /// <summary>
        /// True once the current stage has drawn its caption and created its printer, so a stage
        /// resumed on a later page neither redraws the caption nor recreates the printer.
        /// </summary>
        private bool printerInited;

        // DARREC INTERACTION ATTRIBUTES *******************************************************************************

        private string darrecDocPath;
        /// <summary>
        /// Optional second start argument, passed on as the page value when the DARREC document is
        /// opened.
        /// </summary>
        private string darrecDocPageNumber;

        /**
         * Constructor
         * @param args Start parameters for the application. Possibly contains the path to the desired DARREC application
         * document and to the page of the document that contains information about the auto-reclosing modeling.
         *
         * Initializes the user interface.
         */
        public MainForm(string[] args)
        {
            // Create objects that are needed in the initialization phase.
            resourceManager = new ResourceManager("AutoReclosingHelp.Dyn_AutoReclosingHelp", Assembly.GetExecutingAssembly());
            // The print handlers are wired once here; print_Click and printPreview_Click both
            // reuse this same document.
            printDocument = new PrintDocument();
            printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
            printDocument.BeginPrint += delegate { printCounter = 0; }; // Every print, also the one from the preview window, starts at the first stage.
            printDocument.DefaultPageSettings.Margins = new Margins(PRINT_MARGIN, PRINT_MARGIN, PRINT_MARGIN, PRINT_MARGIN);
            lastOpenedSampleName = "";
            simulationButtonUncheckedBackColor = Color.LightGray;
            simulationButtonCheckedBackColor = Color.LightGreen;

            // Create folder paths (without PCMDATADIR under the user's application data folder).
            string dataFolder = System.Environment.GetEnvironmentVariable("PCMDATADIR") ?? System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // Avoids a doubled separator: C:\data\ and C:\data both give C:\data\AutoReclosing
            // Help.
            if (dataFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                this.applicationFolder = dataFolder + "AutoReclosing Help";
            }
            else
            {
                this.applicationFolder = dataFolder + Path.DirectorySeparatorChar + "AutoReclosing Help";
            }
            // The Samples and SavedSettings folders sit under the application folder and are
            // created on demand by createSamplesFolder and createSavedSettingsFolder.
            this.samplesFolder = this.applicationFolder + Path.DirectorySeparatorChar + "Samples";
            this.savedSettingsFolder = this.applicationFolder + Path.DirectorySeparatorChar + "SavedSettings";
            // A bare file name; getSavedColumnHeaderComments and saveColumnHeaderComments join it
            // to savedSettingsFolder.
            savedCommentsFile = "ColumnHeaderComments";

            // Read start parameters and save them in variables.
            if (args != null)
            {
                // Arguments are read before createMenuBar runs, because that method disables the
                // document menu item when darrecDocPath is null or names no existing file.
                if (args.Length > 0) this.darrecDocPath = args[0];
                if (args.Length > 1) this.darrecDocPageNumber = args[1];
            }

            // Set the upper level properties of the window.
            this.DoubleBuffered = true;
            this.Text = resourceManager.GetString("title"); // The name of the application.
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resourceManager.GetObject("PCM_Icon");
            // Width becomes the smaller of MAX_WINDOW_WIDTH and the working-area width, so 1920
            // gives 740 and 640 gives 640.
            Rectangle workingArea = Screen.GetWorkingArea(this);
            if (workingArea.Width > MAX_WINDOW_WIDTH)
            {
                Width = MAX_WINDOW_WIDTH;
            }
            else
            {
                Width = Screen.GetWorkingArea(this).Width;
            }
            MaximizeBox = false;
            // Matches the checked state that createMenuBar gives alwaysOnTopMenuItem at start.
            TopMost = true;
            // Form event handlers.
            Load += new EventHandler(Form_Load); // Invoked when the form is loaded.
            Shown += new EventHandler(SVMainForm_Shown);

            // Create the user interface.
            createMenuBar();
            createToolBar();
            createBuildingBlocksSettingsChart();
            createAllowShotJumpCheckBox();
            createInitSettingsChart();
            createSimulationTabs();
            createCommentBox();
            // Set the size of the main form.
            maxWindowHeight = SystemInformation.CaptionHeight + toolBar.Height + simulationTab.Location.Y + simulationTab.Height + MARGIN_HEIGHT * 2 + commentBox.Height;
            Height = maxWindowHeight;

            // Update values so simulation is updated accaording to the current settings.
            valuesChanged(this);
        }

        /**
         * Create the menu bar for the form.
         */
        private void createMenuBar()
        {
            // Main menu.
            mainMenu = new MainMenu();

            // File menu.
            MenuItem fileMenu = mainMenu.MenuItems.Add(resourceManager.GetString("fileMenuItem"));
            // Menu items and toolbar buttons share handlers; for example new_Click and
            // saveSample_Click serve both the menu entries and the toolbar buttons.
            MenuItem newMenuItem = new MenuItem(resourceManager.GetString("newMenuItem"), new EventHandler(new_Click), Shortcut.CtrlN);
            // The open item has no click handler of its own; setSamplesToMenu fills it with one
            // sub-item per sample file.
            openSamplesMenuItem = new MenuItem(resourceManager.GetString("openMenuItem"));
            MenuItem saveMenuItem = new MenuItem(resourceManager.GetString("saveMenuItem"), new EventHandler(saveSample_Click), Shortcut.CtrlS);
            deleteMenuItem = new MenuItem(resourceManager.GetString("deleteMenuItem"), new EventHandler(deleteSampleMenuItem_Click), Shortcut.CtrlD);
            MenuItem printMenuItem = new MenuItem(resourceManager.GetString("printMenuItem"), new EventHandler(print_Click), Shortcut.CtrlP);
            MenuItem printPreviewMenuItem = new MenuItem(resourceManager.GetString("printPreviewMenuItem"), new EventHandler(printPreview_Click), Shortcut.CtrlW);
            MenuItem exitMenuItem = new MenuItem(resourceManager.GetString("exitMenuItem"), new EventHandler(exit_Click), Shortcut.CtrlX);

            fileMenu.MenuItems.Add(newMenuItem);
            fileMenu.MenuItems.Add("-");
            fileMenu.MenuItems.Add(openSamplesMenuItem);
            fileMenu.MenuItems.Add(saveMenuItem);
            fileMenu.MenuItems.Add(deleteMenuItem);
            fileMenu.MenuItems.Add("-");
            fileMenu.MenuItems.Add(printMenuItem);
            fileMenu.MenuItems.Add(printPreviewMenuItem);
            fileMenu.MenuItems.Add("-");
            fileMenu.MenuItems.Add(exitMenuItem);

            // Window menu.
            MenuItem windowMenu = mainMenu.MenuItems.Add(resourceManager.GetString("windowMenuItem"));
            alwaysOnTopMenuItem = new MenuItem(resourceManager.GetString("alwaysOnTopMenuItem"), new EventHandler(alwaysOnTop_Click), Shortcut.CtrlT);
            alwaysOnTopMenuItem.Checked = true;

            windowMenu.MenuItems.Add(alwaysOnTopMenuItem);

            // Help menu.
            MenuItem helpMenu = mainMenu.MenuItems.Add(resourceManager.GetString("helpMenuItem"));
            MenuItem gettingStartedMenuItem = new MenuItem(resourceManager.GetString("gettingStartedMenuItem"), new EventHandler(gettingStarted_Click), Shortcut.F1);
            MenuItem darrecDocMenuItem = new MenuItem(resourceManager.GetString("DarrecDocMenuItem"), new EventHandler(darrecDoc_Click), Shortcut.F2);
            // Checked once, when the menu is built; a document that appears or disappears later
            // does not change the enabled state.
            if (darrecDocPath == null || !File.Exists(darrecDocPath))
            {
                darrecDocMenuItem.Enabled = false; // The DARREC document was not found.
            }
            MenuItem aboutMenuItem = new MenuItem(resourceManager.GetString("aboutMenuItem"), new EventHandler(about_Click));

            helpMenu.MenuItems.Add(gettingStartedMenuItem);
            helpMenu.MenuItems.Add(darrecDocMenuItem);
            helpMenu.MenuItems.Add("-");
            helpMenu.MenuItems.Add(aboutMenuItem);

            Menu = mainMenu;
        }

        /**
         * Create the tool bar for the form.
         */
        private void createToolBar()
        {
            // toolBar.
            toolBar = new ToolStrip();

            // new button.
            newButton = new ToolStripButton(resourceManager.GetString("newButtonText"), (Image)resourceManager.GetObject("newIcon"));
            newButton.Click += new EventHandler(new_Click);
            toolBar.Items.Add(newButton);

            // open samples button.
            openSamplesDropDownButton = new ToolStripDropDownButton(resourceManager.GetString("openSamplesDropDownButtonText"), (Image)resourceManager.GetObject("openSamplesIcon"));
            openSamplesDropDownButton.Name = "openSamplesDropDownButton";
            // Fills the drop-down and the menu-bar list of samples in one pass; needs
            // openSamplesMenuItem and deleteMenuItem, which createMenuBar has already created.
            setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
            // Context menu shown by sampleMenuItem_MouseUp on a right click over a drop-down
            // sample entry; its single item deletes that sample.
            deleteSampleContextMenu = new ContextMenu();
            deleteSampleMenuItem = new MenuItem(resourceManager.GetString("deleteSampleMenuItem"));
            deleteSampleMenuItem.Click += new EventHandler(deleteSampleFromDropDown_Click);
            deleteSampleContextMenu.MenuItems.Add(deleteSampleMenuItem);
            toolBar.Items.Add(openSamplesDropDownButton);

            // save button.
            saveSampleButton = new ToolStripButton(resourceManager.GetString("saveSampleButtonText"), (Image)resourceManager.GetObject("saveIcon"));
            saveSampleButton.Click += new EventHandler(saveSample_Click);
            toolBar.Items.Add(saveSampleButton);

            // print button.
            printButton = new ToolStripButton(resourceManager.GetString("printButtonText"), (Image)resourceManager.GetObject("printIcon"));
            printButton.Click += new EventHandler(print_Click);
            toolBar.Items.Add(printButton);

            // getting started button.
            gettingStartedButton = new ToolStripButton(resourceManager.GetString("gettingStartedButtonText"), (Image)resourceManager.GetObject("helpIcon"));
            gettingStartedButton.Click += new EventHandler(gettingStarted_Click);
            toolBar.Items.Add(gettingStartedButton);

            Controls.Add(toolBar);
        }

        /**
         * Create the building blocks settings chart.
         */
        private void createBuildingBlocksSettingsChart()
        {
            buildingBlocksSettingsLabel = new Label();
            buildingBlocksSettingsLabel.Text = resourceManager.GetString("buildingBlockSettingsLabelText");
            buildingBlocksSettingsLabel.Location = new Point(MARGIN_WIDTH, toolBar.Height + MARGIN_HEIGHT);
            // The label height is set to the measured text height in the form font, so the grid
            // can start directly below it.
            Graphics graphics = CreateGraphics();
            buildingBlocksSettingsLabel.Height = (int)graphics.MeasureString(buildingBlocksSettingsLabel.Text, this.Font).Height;
            Controls.Add(buildingBlocksSettingsLabel);

            buildingBlockSettingsColumnCaptions = new string[1];
            buildingBlockSettingsColumnCaptions[0] = resourceManager.GetString("buildingBlockSettingsColumnCaption");
            buildingBlockSettingsRowCaptions = new string[7];
            for (int i = 0; i < buildingBlockSettingsRowCaptions.Length; i++)
            {
                buildingBlockSettingsRowCaptions[i] = resourceManager.GetString("buildingBlockSettingsRowCaption" + (i + 1));
            }
            string[] buildingBlockSettingsRowHeaderTooltips = new string[7];
            for (int i = 0; i < buildingBlockSettingsRowHeaderTooltips.Length; i++)
            {
                buildingBlockSettingsRowHeaderTooltips[i] = resourceManager.GetString("buildingBlockSettingsRowHeaderTooltip" + (i + 1));
            }
            buildingBlocksSettingsChart = new BuildingBlocksSettingsChart(resourceManager, buildingBlockSettingsColumnCaptions, buildingBlockSettingsRowCaptions, buildingBlockSettingsRowHeaderTooltips);
            // The grid starts below the toolbar, its label and one margin;
            // createAllowShotJumpCheckBox and createInitSettingsChart position themselves from
            // this grid's Height and ColumnWidthSum.
            buildingBlocksSettingsChart.Location = new Point(MARGIN_WIDTH, toolBar.Height + buildingBlocksSettingsLabel.Height + MARGIN_HEIGHT);
            buildingBlocksSettingsChart.Width = 0;
            buildingBlocksSettingsChart.BorderStyle = BorderStyle.None;
            buildingBlocksSettingsChart.BackgroundColor = BackColor;
            // Any shot number edit reruns the whole simulation through valuesChanged.
            buildingBlocksSettingsChart.shotNumberValueChanged += new BuildingBlocksSettingsChart.ShotNumberValueChanged(valuesChanged);
            Controls.Add(buildingBlocksSettingsChart);

            // The label width follows the grid's total column width so the two line up.
            buildingBlocksSettingsLabel.Width = buildingBlocksSettingsChart.ColumnWidthSum;
        }

        /**
         * Create the allow shot jump check box.
         */
        private void createAllowShotJumpCheckBox()
        {
            allowShotJumpCheckBox = new CheckBox();
            allowShotJumpCheckBox.Text = resourceManager.GetString("allowShotJump");
            allowShotJumpCheckBox.Width = buildingBlocksSettingsChart.ColumnWidthSum;
            // The box sits directly below the building-blocks grid, as wide as its columns, and
            // the next line doubles its default height.
            allowShotJumpCheckBox.Location = new Point(MARGIN_WIDTH, toolBar.Height + buildingBlocksSettingsLabel.Height + buildingBlocksSettingsChart.Height + MARGIN_HEIGHT);
            allowShotJumpCheckBox.Height = 2 * allowShotJumpCheckBox.Height;
            allowShotJumpCheckBox.TextAlign = ContentAlignment.MiddleLeft;
            allowShotJumpCheckBox.Checked = true;
            // Only Click triggers a rerun; setting Checked in code, as openSampleFile and
            // new_Click do, raises no Click, so those callers call valuesChanged themselves.
            allowShotJumpCheckBox.Click += new EventHandler(allowShotJump_Click);
            Controls.Add(allowShotJumpCheckBox);
            allowShotJumpCheckBox.BringToFront();
        }

        /**
         * Create the init settings chart.
         */
        private void createInitSettingsChart()
        {
            // Init settings label.
            initSettingsLabel = new Label();
            initSettingsLabel.Text = resourceManager.GetString("initSettingsLabelText");
            // The init grid and its label start 20 pixels to the right of the building-blocks
            // columns.
            initSettingsLabel.Location = new Point(20 + buildingBlocksSettingsChart.ColumnWidthSum, toolBar.Height + MARGIN_HEIGHT);
            Graphics formGraphics = CreateGraphics();
            initSettingsLabel.Height = (int)formGraphics.MeasureString(initSettingsLabel.Text, this.Font).Height;
            Controls.Add(initSettingsLabel);

            // Init settings column captions texts.
            initSettingsColumnCaptions = new string[7];
            for (int i = 0; i < initSettingsColumnCaptions.Length; i++)
            {
                initSettingsColumnCaptions[i] = resourceManager.GetString("initSettingsColumnCaption" + (i + 1));
            }
            // Get the saved column header comments. These are appended to the captions.
            string[] savedColumnHeaderComments = getSavedColumnHeaderComments();
            // Init settings column caption tooltips texts.
            initSettingsColumnHeaderTooltips = new string[6];
            for (int i = 0; i < initSettingsColumnHeaderTooltips.Length; i++)
            {
                initSettingsColumnHeaderTooltips[i] = resourceManager.GetString("initSettingsColumnHeaderTooltip" + (i + 1));
            }
            // Init settings row captions texts.
            initSettingsRowCaptions = new string[14];
            for (int i = 0; i < initSettingsRowCaptions.Length; i++)
            {
                initSettingsRowCaptions[i] = resourceManager.GetString("initSettingsRowCaption" + (i + 1));
            }
            // Init settings row caption tooltips texts.
            string[] initSettingsRowHeaderTooltips = new string[14];
            for (int i = 0; i < initSettingsRowHeaderTooltips.Length; i++)
            {
                initSettingsRowHeaderTooltips[i] = resourceManager.GetString("initSettingsRowHeaderTooltip" + (i + 1));
            }
            // The remaining width is passed as the grid's limit: 740 minus four margins and the
            // building-blocks columns, so a ColumnWidthSum of 200 gives 740 - (40 + 200) = 500.
            initSettingsChart = new InitBlockSettingsChart(initSettingsColumnCaptions, savedColumnHeaderComments, initSettingsColumnHeaderTooltips,
                initSettingsRowCaptions, initSettingsRowHeaderTooltips, MAX_WINDOW_WIDTH - (MARGIN_WIDTH * 4 + buildingBlocksSettingsChart.ColumnWidthSum));
            initSettingsChart.Location = new Point(20 + buildingBlocksSettingsChart.ColumnWidthSum, toolBar.Height + initSettingsLabel.Height + MARGIN_HEIGHT);
            initSettingsChart.BorderStyle = BorderStyle.None;
            initSettingsChart.BackgroundColor = BackColor;
            // Checkbox edits rerun the simulation; header edits go to
            // initSettingsChart_columnHeaderTextChanged, which relabels the buttons and the chart
            // rows.
            initSettingsChart.settingsValueChanged += new InitBlockSettingsChart.SettingsValueChanged(valuesChanged);
            initSettingsChart.columnHeaderTextChanged += new InitBlockSettingsChart.ColumnHeaderTextChanged(initSettingsChart_columnHeaderTextChanged);
            Controls.Add(initSettingsChart);

            initSettingsLabel.Width = initSettingsChart.ColumnWidthSum;
            initSettingsChart.BringToFront();
        }

        /**
         * Create the simulation tabs.
         */
        private void createSimulationTabs()
        {
            // Create tab controller.
            simulationTab = new TabControl();
            simulationTab.SelectedIndex = 0;
            // The tab is the form width less three margins, for example 740 - 30 = 710; the
            // comment box uses the same width.
            simulationTab.Width = Width - MARGIN_WIDTH * 3; // Extra width is needed to prevent border appearance.

            // Create simulation tab page.
            simulationPanelTabPage = new TabPage();
            simulationPanelTabPage.BackColor = BackColor;
            simulationPanelTabPage.Padding = new System.Windows.Forms.Padding(MARGIN_WIDTH / 3);
            simulationPanelTabPage.TabIndex = 0;
            simulationPanelTabPage.Text = resourceManager.GetString("simulationPanelTabPageTitle");

            // Create charts tab page.
            chartsTabPage = new TabPage();
            chartsTabPage.BackColor = BackColor;
            chartsTabPage.Padding = new System.Windows.Forms.Padding(MARGIN_WIDTH / 3);
            chartsTabPage.TabIndex = 1;
            chartsTabPage.Text = resourceManager.GetString("chartsTabPageTitle");

            // Add the tab pages to the tab controller.
            simulationTab.Controls.Add(simulationPanelTabPage);
            simulationTab.Controls.Add(chartsTabPage);

            // ***********************************************************************************
            // SIMULATION TAB PAGE
            // ***********************************************************************************

            // Simulation init buttons.
            int simulationInitButtonsHeightSum = 0,
                simulationInitButtonsWidth = 0;
            simulationInitButtons = new CheckBox[6];
            simulationInitButtonStates = new bool[6];
            simulationInitButtonsToolTip = new ToolTip();
            // Read again here so that each button caption is its column caption plus the saved
            // comment, matching the header text in the init grid.
            string[] comments = getSavedColumnHeaderComments();
            for (int i = 0; i < simulationInitButtons.Length; i++)
            {
                simulationInitButtons[i] = new CheckBox();
                simulationInitButtons[i].Appearance = Appearance.Button;
                simulationInitButtons[i].BackColor = simulationButtonUncheckedBackColor;
                // Button i shows column i + 1, because column 0 of the init grid has no button.
                simulationInitButtons[i].Text = (initSettingsColumnCaptions[i + 1] + comments[i]);
                // Buttons stack from the top with half-margin gaps: y = 10 + i * (height + 5).
                simulationInitButtons[i].Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT + i * (simulationInitButtons[i].Height + MARGIN_HEIGHT / 2));
                // The height sum counts the gap after every button but the last, so 24-pixel
                // buttons give 6 * 24 + 5 * 5 = 169; that sum becomes the graph panel height.
                if (i < simulationInitButtons.Length - 1)
                {
                    simulationInitButtonsHeightSum += simulationInitButtons[i].Height + MARGIN_HEIGHT / 2;
                }
                else
                {
                    simulationInitButtonsHeightSum += simulationInitButtons[i].Height;
                    simulationInitButtonsWidth = simulationInitButtons[i].Width;
                }
                simulationInitButtons[i].TextAlign = ContentAlignment.MiddleCenter;
                simulationInitButtons[i].Click += new EventHandler(simulationInitButton_Click);
                simulationInitButtons[i].MouseEnter += new EventHandler(simulationInitButton_MouseEnter);
                simulationInitButtons[i].MouseLeave += new EventHandler(simulationInitButton_MouseLeave);
                simulationPanelTabPage.Controls.Add(simulationInitButtons[i]);

                Graphics formGraphics = CreateGraphics();
                // Text wider than the button is left aligned so its start stays visible; the same
                // rule is applied again when headers change and when printing.
                if (formGraphics.MeasureString(simulationInitButtons[i].Text, Font).Width > simulationInitButtons[i].Width)
                {
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleLeft;
                }
                else
                {
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleCenter;
                }
                formGraphics.Dispose();
                // Buttons start unchecked, so the shared state array starts with every entry
                // false.
                simulationInitButtonStates[i] = simulationInitButtons[i].Checked;
            }

            // Simulation graph panel.
            simulationGraphPanel = new SimulationGraphPanel(resourceManager, buildingBlocksSettingsChart.getShotNumbers(), initSettingsChart.getInitSignalCheckBoxValues(),
                initSettingsChart.getBlockSignalCheckBoxValues(), allowShotJumpCheckBox.Checked, simulationInitButtonStates);
            simulationGraphPanel.Location = new Point(MARGIN_WIDTH * 2 + simulationInitButtonsWidth, MARGIN_HEIGHT);
            // The panel fills the tab width to the right of the buttons, for example 710 - (40 +
            // 75) = 595 wide for 75-pixel buttons, and is as tall as the button stack.
            simulationGraphPanel.Size = new Size(simulationTab.Width - (MARGIN_WIDTH * 4 + simulationInitButtonsWidth), simulationInitButtonsHeightSum);
            simulationGraphPanel.BorderStyle = BorderStyle.FixedSingle;
            simulationPanelTabPage.Controls.Add(simulationGraphPanel);

            // ***********************************************************************************
            // CHART TAB PAGE
            // ***********************************************************************************

            // Initaition chart label and chart.
            initiationChartLabel = new Label();
            initiationChartLabel.Text = resourceManager.GetString("initiationChartTitle");
            initiationChartLabel.Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT);
            Graphics fGraphics1 = CreateGraphics();
            initiationChartLabel.Height = (int)fGraphics1.MeasureString(initiationChartLabel.Text, this.Font).Height;
            chartsTabPage.Controls.Add(initiationChartLabel);

            initiationAndBlockingChartColumnCaptions = new string[5];
            for (int i = 0; i < initiationAndBlockingChartColumnCaptions.Length; i++)
            {
                initiationAndBlockingChartColumnCaptions[i] = resourceManager.GetString("initiationAndBlockingChartColumnCaption" + (i + 1));
            }
            initiationChartRowCaptions = new string[6];
            for (int i = 0; i < initiationChartRowCaptions.Length; i++)
            {
                // Chart rows are named after init settings columns 1 to 6, so row i of both charts
                // matches simulation button i.
                initiationChartRowCaptions[i] = initSettingsColumnCaptions[i + 1];
            }
            // Each chart gets half the usable tab width, for example (710 - 30) / 2 = 340.
            initiationChart = new InitiationBlockingChart(initiationAndBlockingChartColumnCaptions, initiationChartRowCaptions, initSettingsColumnHeaderTooltips, comments,
                simulationInitButtonStates, (simulationTab.Width - MARGIN_WIDTH * 3) / 2);
            initiationChart.Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT + initiationChartLabel.Height);
            initiationChart.BorderStyle = BorderStyle.None;
            initiationChart.BackgroundColor = BackColor;
            chartsTabPage.Controls.Add(initiationChart);

            // Blocking chart label and chart.
            blockingChartLabel = new Label();
            blockingChartLabel.Text = resourceManager.GetString("blockingChartTitle");
            // The blocking chart and its label start at the tab's midpoint plus half a margin, for
            // example 355 + 5 = 360.
            blockingChartLabel.Location = new Point(simulationTab.Width / 2 + MARGIN_WIDTH / 2, MARGIN_HEIGHT);
            Graphics fGraphics2 = CreateGraphics();
            blockingChartLabel.Height = (int)fGraphics2.MeasureString(blockingChartLabel.Text, this.Font).Height;
            chartsTabPage.Controls.Add(blockingChartLabel);

            blockingChartRowCaptions = new string[6];
            for (int i = 0; i < blockingChartRowCaptions.Length; i++)
            {
                blockingChartRowCaptions[i] = initSettingsColumnCaptions[i + 1];
            }
            blockingChart = new InitiationBlockingChart(initiationAndBlockingChartColumnCaptions, blockingChartRowCaptions, initSettingsColumnHeaderTooltips, comments,
                simulationInitButtonStates, (simulationTab.Width - MARGIN_WIDTH * 3) / 2);
            blockingChart.Location = new Point(simulationTab.Width / 2 + MARGIN_WIDTH / 2, blockingChartLabel.Height + MARGIN_HEIGHT);
            blockingChart.BorderStyle = BorderStyle.None;
            blockingChart.BackgroundColor = BackColor;
            chartsTabPage.Controls.Add(blockingChart);
            blockingChart.BringToFront();

            // Simulation tab.
            simulationTab.Location = new Point(MARGIN_WIDTH, initSettingsChart.Bottom + MARGIN_HEIGHT / 5);
            // The tab content height is the taller of the graph panel and the initiation chart
            // with its label, plus one margin.
            if (simulationGraphPanel.Height > initiationChartLabel.Height + initiationChart.Height)
            {
                simulationTab.Height = MARGIN_HEIGHT + simulationGraphPanel.Height;
            }
            else
            {
                simulationTab.Height = MARGIN_HEIGHT + initiationChartLabel.Height + initiationChart.Height;
            }
            simulationTab.CreateControl(); // Mono lays out the tab strip with the handle
            // For example, a 240-high tab whose display area is 216 grows by 24 to 264, which
            // leaves 240 for the pages.
            simulationTab.Height += simulationTab.Height - simulationTab.DisplayRectangle.Height; // the tab strip and the borders
            Controls.Add(simulationTab);
            simulationTab.BringToFront();
        }

        /**
         * Create the comment box.
         */
        private void createCommentBox()
        {
            // The group box.
            commentBox = new GroupBox();
            commentBox.Text = resourceManager.GetString("commentBoxText");
            // Placed one margin below the tab; the constructor computes the form height after this
            // control is added.
            commentBox.Location = new Point(MARGIN_WIDTH, simulationTab.Location.Y + simulationTab.Height + MARGIN_HEIGHT);
            commentBox.ForeColor = Color.Black;
            commentBox.Width = Width - MARGIN_WIDTH * 3;

            // The text box
            commentTextBox = new TextBox();
            commentTextBox.Multiline = true;
            commentTextBox.AcceptsReturn = true;
            commentTextBox.AcceptsTab = true;
            commentTextBox.WordWrap = true;
            commentTextBox.BackColor = Color.FromArgb(240, 240, 240);
            commentTextBox.ScrollBars = ScrollBars.Vertical;
            commentTextBox.Location = new Point(10, 20);
            // The text box is 35 high and the group box 30 more, 65 in all, which leaves room for
            // the group caption above the text box at y = 20.
            commentTextBox.Size = new Size(commentBox.Width - 20, 5 + MARGIN_HEIGHT * 3);

            commentBox.Controls.Add(commentTextBox);
            commentBox.Height = 30 + commentTextBox.Height;
            this.Controls.Add(commentBox);
        }

        /**
         * Open a sample file.
         * @param reader The stream reader that is used to read the sample file.
         */
        private void openSampleFile(BinaryReader reader)
        {
            // Reads the fields in the order saveSample writes them: the shot count and shots, the
            // shot-jump flag, the init rows, the block rows (each row as a length and then flags),
            // the button count and states, and then the comment string. A change to one method
            // must be mirrored in the other.
            int[] shotNumbers = new int[reader.ReadInt32()];
            for (int i = 0; i < shotNumbers.Length; i++)
            {
                shotNumbers[i] = reader.ReadInt32();
            }
            buildingBlocksSettingsChart.setShotNumbers(shotNumbers);
            // Setting Checked here raises no Click; the rerun comes from the valuesChanged call
            // below.
            allowShotJumpCheckBox.Checked = reader.ReadBoolean();
            bool[][] initSignalCheckBoxValues = new bool[reader.ReadInt32()][];
            for (int i = 0; i < initSignalCheckBoxValues.Length; i++)
            {
                initSignalCheckBoxValues[i] = new bool[reader.ReadInt32()];
                for (int j = 0; j < initSignalCheckBoxValues[i].Length; j++)
                {
                    initSignalCheckBoxValues[i][j] = reader.ReadBoolean();
                }
            }
            initSettingsChart.setInitSignalCheckBoxValues(initSignalCheckBoxValues);
            bool[][] blockSignalCheckBoxValues = new bool[reader.ReadInt32()][];
            for (int i = 0; i < blockSignalCheckBoxValues.Length; i++)
            {
                blockSignalCheckBoxValues[i] = new bool[reader.ReadInt32()];
                for (int j = 0; j < blockSignalCheckBoxValues[i].Length; j++)
                {
                    blockSignalCheckBoxValues[i][j] = reader.ReadBoolean();
                }
            }
            initSettingsChart.setBlockSignalCheckBoxValues(blockSignalCheckBoxValues);

            int numberOfButtons = reader.ReadInt32();
            // The stored count bounds the loop and indexes the six buttons directly; an exception
            // here ends in sample_Click's error message, with the controls left partly updated.
            for (int i = 0; i < numberOfButtons; i++)
            {
                simulationInitButtonStates[i] = reader.ReadBoolean();
                simulationInitButtons[i].Checked = simulationInitButtonStates[i];
                if (simulationInitButtons[i].Checked)
                {
                    simulationInitButtons[i].BackColor = simulationButtonCheckedBackColor;
                }
                else
                {
                    simulationInitButtons[i].BackColor = simulationButtonUncheckedBackColor;
                }
            }

            // Reruns the graph and both charts only after every field has been applied, then
            // passes the new button states on to the two charts.
            valuesChanged(this);
            initiationChart.setSimulationInitButtonStates(simulationInitButtonStates);
            blockingChart.setSimulationInitButtonStates(simulationInitButtonStates);
            // BinaryReader.ReadString reads the length-prefixed string that
            // BinaryWriter.Write(string) produced.
            commentTextBox.Text = reader.ReadString();

            Invalidate();
        }

        /**
         * Saves the current sample.
         * @param writer The stream writer that is used to write the sample.
         */
        private void saveSample(BinaryWriter writer)
        {
            // Arrays are written with their lengths first so openSampleFile can size them on
            // reading; grid rows are jagged, and each row carries its own length.
            int[] shotNumbers = buildingBlocksSettingsChart.getShotNumbers();
            writer.Write(shotNumbers.Length);
            for (int i = 0; i < shotNumbers.Length; i++)
            {
                writer.Write(shotNumbers[i]);
            }
            writer.Write(allowShotJumpCheckBox.Checked);

            bool[][] initSignalCheckBoxValues = initSettingsChart.getInitSignalCheckBoxValues();
            writer.Write(initSignalCheckBoxValues.Length);
            for (int i = 0; i < initSignalCheckBoxValues.Length; i++)
            {
                writer.Write(initSignalCheckBoxValues[i].Length);
                for (int j = 0; j < initSignalCheckBoxValues[i].Length; j++)
                {
                    writer.Write(initSignalCheckBoxValues[i][j]);
                }
            }
            bool[][] blockSignalCheckBoxValues = initSettingsChart.getBlockSignalCheckBoxValues();
            writer.Write(blockSignalCheckBoxValues.Length);
            for (int i = 0; i < blockSignalCheckBoxValues.Length; i++)
            {
                writer.Write(blockSignalCheckBoxValues[i].Length);
                for (int j = 0; j < blockSignalCheckBoxValues[i].Length; j++)
                {
                    writer.Write(blockSignalCheckBoxValues[i][j]);
                }
            }

            writer.Write(simulationInitButtonStates.Length);
            for (int i = 0; i < simulationInitButtonStates.Length; i++)
            {
                writer.Write(simulationInitButtonStates[i]);
            }

            writer.Write(commentTextBox.Text);
        }

        /**
         * Delete a sample file.
         * @param fileName The name of the sample file.
         */
        private bool deleteSampleFile(string fileName)
        {
            // Returns false after showing an error and rebuilding both sample menus from disk;
            // deleteSampleFromDropDown_Click returns early in that case.
            try
            {
                File.Delete(samplesFolder + Path.DirectorySeparatorChar + fileName);
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show(this, resourceManager.GetString("deleteSampleError"), resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
                return false;
            }
        }

        /**
         * Set the sample names to the open samples menu items inside the menu bar and tool bar.
         * @param openSamplesDropDownButton The drop down button in the tool bar.
         * @param openSamplesMenuItem The menu item in the menu bar.
         */
        private void setSamplesToMenu(ToolStripDropDownButton openSamplesDropDownButton, MenuItem openSamplesMenuItem)
        {
            // Creating the folder first keeps Directory.GetFiles in getSampleFileNames from
            // failing on a missing folder.
            createSamplesFolder();

            // First remove the old sample names from the menu items.
            openSamplesDropDownButton.DropDownItems.Clear();
            openSamplesMenuItem.MenuItems.Clear();

            ArrayList sampleFileNames = getSampleFileNames();
            // With no samples, Open is disabled in both places and Delete is disabled in the menu
            // bar.
            if (sampleFileNames.Count > 0)
            {
                openSamplesDropDownButton.Enabled = true;
                openSamplesMenuItem.Enabled = true;
                deleteMenuItem.Enabled = true;
            }
            else
            {
                openSamplesDropDownButton.Enabled = false;
                openSamplesMenuItem.Enabled = false;
                deleteMenuItem.Enabled = false;
            }

            // Then add the new sample names.
            for (int i = 0; i < sampleFileNames.Count; i++)
            {
                // The drop-down and the menu bar get their entries in the same order, so an index
                // into one is valid in the other; deleteSampleFromDropDown_Click removes entries
                // by that shared index. Only drop-down entries handle right clicks.
                ToolStripMenuItem openSampleFromDropDownButton = new ToolStripMenuItem((string)sampleFileNames[i]);
                openSampleFromDropDownButton.Click += new EventHandler(sample_Click);
                openSampleFromDropDownButton.MouseUp += new MouseEventHandler(sampleMenuItem_MouseUp);

                openSamplesDropDownButton.DropDownItems.Add(openSampleFromDropDownButton);

                // Add sample menu items to the menu.
                MenuItem openSampleFromMenuItem = new MenuItem((string)sampleFileNames[i]);
                openSampleFromMenuItem.Click += new EventHandler(sample_Click);

                openSamplesMenuItem.MenuItems.Add(openSampleFromMenuItem);
            }

        }

        /**
         * Get the file names of all the sample files.
         * @return An ArrayList that contains the file names of the sample files.
         */
        private ArrayList getSampleFileNames()
        {
            // Directory.GetFiles returns paths, and only the part after the last separator is
            // kept; C:\x\Samples\test becomes test, which the menus show and sample_Click joins
            // back to samplesFolder.
            string[] filesInSamplesFolder = Directory.GetFiles(samplesFolder);
            ArrayList sampleFiles = new ArrayList();
            for (int i = 0; i < filesInSamplesFolder.Length; i++)
            {
                if (filesInSamplesFolder[i].IndexOf(Path.DirectorySeparatorChar) >= 0)
                {
                    filesInSamplesFolder[i] = filesInSamplesFolder[i].Substring(filesInSamplesFolder[i].LastIndexOf(Path.DirectorySeparatorChar) + 1);
                }
                sampleFiles.Add(filesInSamplesFolder[i]);
            }
            return sampleFiles;
        }

        /**
         * Show the about dialog.
         * @param title The title for the window.
         */
        private void showAboutDialog(string title)
        {
            // The version line comes from the running assembly. SVMainForm_Shown passes an empty
            // title for the start screen, and the Help menu passes aboutDialogTitle.
            MessageBox.Show(this, resourceManager.GetString("startTextLine1") + Environment.NewLine
                    + resourceManager.GetString("startTextLine2") + Assembly.GetAssembly(this.GetType()).GetName().Version.ToString() + Environment.NewLine
                    + resourceManager.GetString("startTextLine3") + Environment.NewLine + Environment.NewLine
                    + resourceManager.GetString("startTextLine4") + Environment.NewLine
                    + resourceManager.GetString("startTextLine5") + Environment.NewLine
                    + resourceManager.GetString("startTextLine6") + Environment.NewLine + Environment.NewLine
                    + resourceManager.GetString("startTextLine7") + Environment.NewLine
                    + resourceManager.GetString("startTextLine8") + Environment.NewLine
                    + resourceManager.GetString("startTextLine9") + Environment.NewLine
                    + resourceManager.GetString("startTextLine10") + Environment.NewLine
                    + resourceManager.GetString("startTextLine11"), title);
        }

        /**
         * Read the current column header comments from the file.
         * @return A string array that contains the comments.
         */
        private string[] getSavedColumnHeaderComments()
        {
            FileStream fileStream = null;
            BinaryReader reader = null;
            // Six slots, one per signal column; slots not reached because the file is missing or
            // short stay null, and string concatenation in createSimulationTabs treats null as
            // empty.
            string[] commentArray = new string[6];
            try
            {
                createSavedSettingsFolder();
                fileStream = File.OpenRead(savedSettingsFolder + Path.DirectorySeparatorChar + savedCommentsFile);
                reader = new BinaryReader(fileStream);
                // Reads six length-prefixed strings in column order, the same order in which
                // saveColumnHeaderComments writes them.
                for (int i = 0; i < 6; i++)
                {
                    string comment = reader.ReadString();
                    if (comment != null)
                    {
                        commentArray[i] = comment;
                    }
                    else
                    {
                        commentArray[i] = "";
                    }
                }
                reader.Close();
                fileStream.Close();
            }
            catch
            {
                // A read failure is swallowed after closing whatever was opened; the caller gets
                // the slots filled so far.
                if (reader != null) reader.Close();
                if (fileStream != null) fileStream.Close();
            }
            return commentArray;
        }

        /**
         * Saves the current column header comments to a file.
         */
        private void saveColumnHeaderComments()
        {
            FileStream fileStream = null;
            BinaryWriter writer = null;
            try
            {
                createSavedSettingsFolder();
                fileStream = File.OpenWrite(savedSettingsFolder + Path.DirectorySeparatorChar + savedCommentsFile);
                writer = new BinaryWriter(fileStream);
                for (int i = 0; i < 6; i++)
                {
                    // The comment is the header text after the fixed caption, so header Trip (line
                    // A) with caption Trip yields the text (line A) with its leading space. A
                    // failure while writing is swallowed by the catch below.
                    writer.Write(
                        initSettingsChart
                           .Columns[i + 1]
                           .HeaderText
                           .Substring(initSettingsColumnCaptions[i + 1].Length));
                }
                writer.Close();
                fileStream.Close();
            }
            catch
            {
                if (writer != null) writer.Close();
                if (fileStream != null) fileStream.Close();
            }
        }

        /**
         * Create a folder for the samples if it does not yet exist.
         */
        private void createSamplesFolder()
        {
            // Called before every listing of the samples folder and before saving a sample into
            // it.
            if (!Directory.Exists(samplesFolder))
            {
                Directory.CreateDirectory(samplesFolder);
            }
        }

        /**
         * Create a folder for the saved settings if it does not yet exist.
         */
        private void createSavedSettingsFolder()
        {
            if (!Directory.Exists(savedSettingsFolder))
            {
                Directory.CreateDirectory(savedSettingsFolder);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            Name = "SVMainForm";
            ResumeLayout(false);
        }

        /**
         * Dispose and save current column header comments.
         */
        protected override void Dispose(bool disposing)
        {
            // Comments are written before the base disposal, while initSettingsChart and its
            // headers still exist.
            saveColumnHeaderComments();
            base.Dispose(disposing);
        }

        /**
         * SVMainForm_Shown
         * This method is invoked when the form has been visualized on the screen.
         */
        private void SVMainForm_Shown(object sender, EventArgs e)
        {
            // Clears the initial cell selection in all four grids once the form is visible, then
            // shows the about text as a start screen.
            buildingBlocksSettingsChart.CurrentCell = null; // Remove selection from the cell on load.
            initSettingsChart.CurrentCell = null; // Remove selection from the cell on load.
            initiationChart.CurrentCell = null; // Remove selection from the cell on load.
            blockingChart.CurrentCell = null; // Remove selection from the cell on load.
            showAboutDialog("");
        }

        /**
         * Form_Load
         * This method is invoked when the form is loaded.
         */
        private void Form_Load(object sender, EventArgs e)
        {
            Point coordinates = new Point();
            // Set the x coordinate of the main window.
            if (Screen.GetWorkingArea(this).Width > MAX_WINDOW_WIDTH)
            {
                // The horizontal offset is half the working-area width minus 370, for example 1920
                // / 2 - 370 = 590; on a working area 740 or fewer pixels wide the window starts at
                // the left edge.
                coordinates.X = Screen.GetWorkingArea(this).Width / 2 - 370;
            }
            else
            {
                coordinates.X = 0;
            }
            // Set the y coordinate of the main window.
            if (Height < maxWindowHeight)
            {
                // A form that came out shorter than maxWindowHeight is centred by its actual
                // height. Otherwise it is centred by maxWindowHeight when the screen is taller,
                // for example 1040 / 2 - 700 / 2 = 170, or else placed at the top edge.
                coordinates.Y = Screen.GetWorkingArea(this).Height / 2 - Height / 2;
            }
            else
            {
                if (Screen.GetWorkingArea(this).Height > maxWindowHeight)
                {
                    coordinates.Y = Screen.GetWorkingArea(this).Height / 2 - maxWindowHeight / 2;
                }
                else
                {
                    coordinates.Y = 0;
                }
            }
            Location = coordinates;
        }

        /**
         * Handles the event when the mouse cursor enters a simulation init button.
         * This displays a tool tip that shows the column header comment for the simulation init button.
         * @param sender The view that invoked the method.
         * @param e The event.
         */
        private void simulationInitButton_MouseEnter(object sender, EventArgs e)
        {
            // Linear search for the sender's index; it stays -1 when the sender is not found, and
            // then only the button text is shown.
            int buttonIndex = -1;
            for (int i = 0; i < simulationInitButtons.Length; i++)
            {
                if (simulationInitButtons[i].Equals(sender))
                {
                    buttonIndex = i;
                    break;
                }
            }
            if (buttonIndex >= 0)
            {
                // The tooltip shows the column tooltip on one line and the button caption, with
                // its comment, on the next.
                simulationInitButtonsToolTip.SetToolTip((CheckBox)sender, initSettingsColumnHeaderTooltips[buttonIndex] + "\n" + ((CheckBox)sender).Text);
            }
            else
            {
                simulationInitButtonsToolTip.SetToolTip((CheckBox)sender, ((CheckBox)sender).Text);
            }
        }

        /**
         * Removes the tool tip from the simulation init button.
         * @param sender The view that invoked the method.
         * @param e The event.
         */
        private void simulationInitButton_MouseLeave(object sender, EventArgs e)
        {
            // Clearing the text removes the tooltip until the next MouseEnter sets it again.
            simulationInitButtonsToolTip.SetToolTip((CheckBox)sender, "");
        }

        /**
         * sampleMenuItem_MouseUp
         * This method is invoked when the mouse button is up on one of the menu items of the drop down button.
         */
        private void sampleMenuItem_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) // Right button is pressed.
            {
                // Records which drop-down entry was right-clicked, for
                // deleteSampleFromDropDown_Click, and opens the delete context menu near it.
                openSamplesButtonIndexInToolbar = toolBar.Items.IndexOf(openSamplesDropDownButton); // The index of the "Open samples ... " drop down button.
                sampleMenuItemSelectedToBeRemoved = ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems.IndexOf((ToolStripItem)sender);
                int menuX = 0, menuY = 0;
                // X is the summed widths of the toolbar items left of the open button, plus the
                // click offset and a margin; a 60-wide New button and e.X of 15 give 60 + 15 + 10
                // = 85.
                for (int i = 0; i < openSamplesButtonIndexInToolbar; i++)
                {
                    menuX += toolBar.Items[i].Width;
                }
                menuX += (e.X + MARGIN_WIDTH);
                // Y estimates the entry's position as the button height plus the index times the
                // entry height plus the click offset: 25 + 2 * 22 + 5 = 74 for the third entry.
                menuY = (toolBar.Items[openSamplesButtonIndexInToolbar].Height + sampleMenuItemSelectedToBeRemoved * (((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems[sampleMenuItemSelectedToBeRemoved]).Height + e.Y);
                deleteSampleContextMenu.Show(this, new Point(menuX, menuY));
            }
        }

        /**
         * simulationInitButton_Click
         * This method is invoked when the mouse button has been clicked on one of the simulation init buttons.
         */
        private void simulationInitButton_Click(object sender, EventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            // Recolours only the clicked button, then copies the state of every button so the
            // shared array stays in step with all six.
            if (checkBox.Checked)
            {
                checkBox.BackColor = simulationButtonCheckedBackColor;
            }
            else
            {
                checkBox.BackColor = simulationButtonUncheckedBackColor;
            }

            for (int i = 0; i < simulationInitButtons.Length; i++)
            {
                simulationInitButtonStates[i] = simulationInitButtons[i].Checked;
            }
            // Reruns the simulation before pushing the states to the charts, in the same order
            // openSampleFile uses.
            valuesChanged(this);
            initiationChart.setSimulationInitButtonStates(simulationInitButtonStates);
            blockingChart.setSimulationInitButtonStates(simulationInitButtonStates);
        }

        /**
         * sample_Click
         * This method is invoked when a sample is clicked.
         */
        private void sample_Click(object sender, EventArgs e)
        {
            string fileNameSelected = null;
            // Both menus arrive here: menu-bar entries are MenuItem and drop-down entries are
            // ToolStripMenuItem, each with the file name as its text; any other sender is ignored.
            if (sender is MenuItem) fileNameSelected = ((MenuItem)sender).Text;
            else
                if (sender is ToolStripMenuItem) fileNameSelected = ((ToolStripMenuItem)sender).Text;
            else
                return;
            FileStream fileStream = null;
            BinaryReader reader = null;
            try
            {
                fileStream = File.OpenRead(samplesFolder + Path.DirectorySeparatorChar + fileNameSelected);
                reader = new BinaryReader(fileStream);
                // lastOpenedSampleName is updated only after the whole file has been read without
                // an exception.
                openSampleFile(reader);
                reader.Close();
                fileStream.Close();
                lastOpenedSampleName = fileNameSelected;
            }
            catch (Exception)
            {
                MessageBox.Show(this, resourceManager.GetString("openSamplesError"), resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (reader != null) reader.Close();
                if (fileStream != null) fileStream.Close();
                // On failure the menus are rebuilt from disk, which drops entries for files that
                // no longer exist.
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
            }
        }

        /**
         * deleteSampleMenuItem_Click
         * This is invoked when the delete sample menu item is clicked.
         */
        private void deleteSampleMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog gets the current file names and the folder and is placed at the top
            // centre of the form; after it closes, the menus are rebuilt from disk whatever it
            // deleted.
            DeleteSampleDialog dialog = new DeleteSampleDialog(getSampleFileNames(), samplesFolder, PointToScreen(new Point(Width / 2, toolBar.Height + MARGIN_HEIGHT)));
            dialog.ShowDialog(this);
            setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
        }

        /**
         * deleteSampleFromDropDown_Click
         * Removes the sample selected from the drop down list and deletes the file.
         */
        private void deleteSampleFromDropDown_Click(object sender, EventArgs e)
        {
            try
            {
                // Both indexes come from the last right click in sampleMenuItem_MouseUp; as int
                // fields they start at 0, and IndexOf gives -1 for an entry it cannot find, which
                // this check rejects.
                if (openSamplesButtonIndexInToolbar >= 0 && sampleMenuItemSelectedToBeRemoved >= 0)
                {
                    string fileName = ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems[sampleMenuItemSelectedToBeRemoved].ToString();
                    if (MessageBox.Show(this, resourceManager.GetString("confirmSampleFileDeleteText") + " '" + fileName + "'" + resourceManager.GetString("questionMark"), resourceManager.GetString("confirmSampleFileDeleteCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        if (!deleteSampleFile(fileName)) return; // The menus are built anew from the files.
                        ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems.RemoveAt(sampleMenuItemSelectedToBeRemoved);
                        if (((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).DropDownItems.Count == 0)
                        {
                            ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).HideDropDown();
                            ((ToolStripDropDownButton)toolBar.Items[openSamplesButtonIndexInToolbar]).Enabled = false;
                        }
                        // The same index removes the menu-bar entry, relying on setSamplesToMenu
                        // having filled both lists in one order; a list that becomes empty is
                        // disabled.
                        openSamplesMenuItem.MenuItems.RemoveAt(sampleMenuItemSelectedToBeRemoved);
                        if (openSamplesMenuItem.MenuItems.Count == 0)
                        {
                            openSamplesMenuItem.Enabled = false;
                            deleteMenuItem.Enabled = false;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /**
         * saveSample_Click
         * This method is invoked when the save sample menu item is clicked.
         */
        private void saveSample_Click(object sender, EventArgs e)
        {
            createSamplesFolder();

            // Open save sample dialog.
            SaveSampleDialog saveSampleDialog = null;
            bool closeDialog = false;
            ArrayList fileNames;
            // Loops until the user cancels, enters a blank name, picks a name not yet in the
            // folder or confirms overwriting an existing one; answering No to the overwrite prompt
            // reopens the dialog.
            do
            {
                saveSampleDialog = new SaveSampleDialog(lastOpenedSampleName, PointToScreen(new Point(Width / 2, toolBar.Height + MARGIN_HEIGHT)));
                saveSampleDialog.ShowDialog(this);
                // A name made only of spaces counts as no name.
                if (saveSampleDialog.Canceled || saveSampleDialog.FileName == null || saveSampleDialog.FileName.Trim().Equals("")) return;
                fileNames = getSampleFileNames();
                if (fileNames.Contains(saveSampleDialog.FileName))
                {
                    if (MessageBox.Show(this, "'" + saveSampleDialog.FileName + "' " + resourceManager.GetString("sampleAlreadyExistsConfirmation1") + "\n" + resourceManager.GetString("sampleAlreadyExistsConfirmation2"), resourceManager.GetString("saveSampleDialogTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        closeDialog = true;
                    }
                }
                else
                {
                    closeDialog = true;
                }
            } while (!closeDialog);

            // Save sample.
            FileStream fileStream = null;
            BinaryWriter writer = null;
            try
            {
                // File.OpenWrite opens an existing file or creates a new one, and saveSample then
                // writes the fields in the order openSampleFile reads them.
                fileStream = File.OpenWrite(samplesFolder + Path.DirectorySeparatorChar + saveSampleDialog.FileName);
                writer = new BinaryWriter(fileStream);
                saveSample(writer);
                writer.Close();
                fileStream.Close();
                lastOpenedSampleName = saveSampleDialog.FileName;
                // The menus are refreshed so that a new name appears at once.
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
            }
            catch (Exception)
            {
                MessageBox.Show(this, resourceManager.GetString("saveSampleError"), resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (writer != null) writer.Close();
                if (fileStream != null) fileStream.Close();
                setSamplesToMenu(openSamplesDropDownButton, openSamplesMenuItem);
            }
        }

        /**
         * allowShotJump_Click
         * Method is called when the allow shot jump checkbox is clicked.
         */
        private void allowShotJump_Click(object sender, EventArgs e)
        {
            // The check box state reaches the simulation only through valuesChanged, which reads
            // it.
            valuesChanged(this);
        }

        /**
         * new_Click
         * Create a new sample.
         */
        private void new_Click(object sender, EventArgs e)
        {
            // Resets both grids and unchecks each button, running its click handler to recolour it
            // and update simulationInitButtonStates and the charts. It then restores the shot-jump
            // default and empties the comment; the final valuesChanged picks up the check box,
            // whose Checked setter raises no Click.
            buildingBlocksSettingsChart.clear();
            initSettingsChart.clear();
            for (int i = 0; i < simulationInitButtons.Length; i++)
            {
                simulationInitButtons[i].Checked = false;
                // null event args are enough here, because simulationInitButton_Click uses only
                // the sender.
                this.simulationInitButton_Click(simulationInitButtons[i], null);
            }
            allowShotJumpCheckBox.Checked = true;
            commentTextBox.Text = "";
            valuesChanged(this);
        }

        /**
         * print_Click
         * Prints the current configuration.
         */
        private void print_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // Resets the stage before printing; BeginPrint resets it again for every print job.
            printCounter = 0;
            try
            {
                PrintDialog printDialog = new PrintDialog();
                printDialog.AllowCurrentPage = false;
                printDialog.AllowPrintToFile = false;
                printDialog.AllowSelection = false;
                printDialog.AllowSomePages = false;
                printDialog.PrintToFile = false;
                printDialog.ShowHelp = false;
                printDialog.ShowNetwork = false;
                // Cancelling prints nothing and restores the cursor before returning.
                if (printDialog.ShowDialog() != DialogResult.OK)
                {
                    Cursor = Cursors.Default;
                    return;
                }
                printDocument.DocumentName = resourceManager.GetString("title");
                // The chosen printer settings replace the document's, and Print drives
                // printDocument_PrintPage page by page until no more pages are reported.
                printDocument.PrinterSettings = printDialog.PrinterSettings;
                printDocument.PrintController = new StandardPrintController(); // Mono's print preview leaves its own controller behind.
                printDocument.Print();
            }
            catch
            {
                // An exception from the dialog or from printing ends here in an error box; the
                // cursor is reset afterwards.
                MessageBox.Show(resourceManager.GetString("printError") + "\n" + resourceManager.GetString("checkPrinterSettings"), resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor = Cursors.Default;
        }

        /**
         * printPreview_Click
         * Previews to print before actual print is executed.
         */
        private void printPreview_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            printCounter = 0;
            try
            {
                // The preview is sized like the form and renders the same document; the PrintPage
                // handler sees IsPreview and skips the point scaling.
                PrintPreviewDialog ppd = new PrintPreviewDialog();
                ppd.Width = Width;
                ppd.Height = Height;
                ppd.Document = printDocument;
                ppd.ShowDialog(this);
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("printPreviewError") + "\n" + resourceManager.GetString("checkPrinterSettings"), resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor = Cursors.Default;
        }

        /**
         * Quit the application.
         */
        private void exit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /**
         * This method is called when the always on top menu item is clicked.
         * @param sender never used
         * @param e never used
         */
        private void alwaysOnTop_Click(object sender, EventArgs e)
        {
            // Toggles the check mark and TopMost together, so the menu shows the current state.
            if (alwaysOnTopMenuItem.Checked)
            {
                alwaysOnTopMenuItem.Checked = false;
                TopMost = false;
            }
            else
            {
                alwaysOnTopMenuItem.Checked = true;
                TopMost = true;
            }
        }

        /**
         * This method is called when the getting started guide is clicked.
         * @param sender never used
         * @param e never used
         */
        private void gettingStarted_Click(object sender, EventArgs e)
        {
            // Passes the settings folder and the working-area size; Show, unlike ShowDialog,
            // leaves the main form usable while the guide is open.
            GettingStartedDialog guideDialog = new GettingStartedDialog(savedSettingsFolder, new Point(Screen.GetWorkingArea(this).Width, Screen.GetWorkingArea(this).Height));
            guideDialog.Show();
        }

        /**
         * This method is called when the DARREC document menu item is clicked.
         * Opens the document on the page in which the descriptions of auto-reclosing sequences can be found.
         * @param sender never used
         * @param e never used
         */
        private void darrecDoc_Click(object sender, EventArgs e)
        {
            // The menu item is disabled when no document was found at start, and this check also
            // guards a null path.
            if (darrecDocPath != null)
            {
                // First try to open the document with the specified page number.
                try
                {
                    // The first attempt launches an external viewer by executable name with a
                    // page-open argument; any failure falls through to the second attempt below.
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.FileName = "AcroRd32.exe";
                    // If start parameters contain the page number these are used.
                    // Page number is mandatory to start AcroRd32.exe with the specified page.
                    if (darrecDocPageNumber != null)
                        startInfo.Arguments = "/A \"page=" + darrecDocPageNumber.Replace("\"", "") + "\" \"" + darrecDocPath.Replace("\"", "") + "\"";
                    else // The page number is not included in the start parameters so the first page is chosen.
                        startInfo.Arguments = "/A \"page=1\" \"" + darrecDocPath.Replace("\"", "") + "\"";
                    // Double quotes are stripped from both values so they cannot end the quoted
                    // arguments early; page 12 and C:\docs\a.pdf give /A "page=12"
                    // "C:\docs\a.pdf".
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch (Exception)
                {
                    // Then try with just the file path.
                    try
                    {
                        // The second attempt starts the document path itself and leaves the choice
                        // of program to the system; if that fails too, an error box is shown.
                        System.Diagnostics.Process.Start(darrecDocPath);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(this, resourceManager.GetString("darrecDocOpenFailed"), resourceManager.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /**
         * This method is called when the about dialog is invoked.
         * @param sender never used
         * @param e never used
         */
        private void about_Click(object sender, EventArgs e)
        {
            // Shows the same text as the start screen, this time with a title.
            showAboutDialog(resourceManager.GetString("aboutDialogTitle"));
        }

        /**
         * Update the values and rebuild the simulation.
         * @param source The sender invoking the method. This is needed in case it is needed in the future development of the application.
         */
        private void valuesChanged(object source)
        {
            // Build the simulation graph.
            simulationGraphPanel.simulate(buildingBlocksSettingsChart.getShotNumbers(), initSettingsChart.getInitSignalCheckBoxValues(),
                initSettingsChart.getBlockSignalCheckBoxValues(), allowShotJumpCheckBox.Checked, simulationInitButtonStates);
            // Build the init chart.
            initiationChart.simulate(buildingBlocksSettingsChart.getShotNumbers(), initSettingsChart.getInitSignalCheckBoxValues());
            // Build the blocking chart.
            blockingChart.simulate(buildingBlocksSettingsChart.getShotNumbers(), initSettingsChart.getBlockSignalCheckBoxValues());
        }

        /**
         * Updates the init and block settings chart with the new headers and the charts.
         * @param source The object invoking the method.
         * @param columnHeader The new column header values.
         */
        private void initSettingsChart_columnHeaderTextChanged(object source, string[] columnHeaders)
        {
            // Entry i relabels button i, so the array is expected to hold at most six headers, one
            // per signal column; the alignment is decided from the new text before it is assigned.
            for (int i = 0; i < columnHeaders.Length; i++)
            {
                Graphics formGraphics = CreateGraphics();
                if (formGraphics.MeasureString(columnHeaders[i], Font).Width > simulationInitButtons[i].Width)
                {
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleLeft;
                }
                else
                {
                    simulationInitButtons[i].TextAlign = ContentAlignment.MiddleCenter;
                }
                formGraphics.Dispose();
                simulationInitButtons[i].Text = columnHeaders[i];
            }
            // The same header array names the rows of both charts, which keeps the rows in step
            // with the buttons.
            initiationChart.RowCaptions = columnHeaders;
            blockingChart.RowCaptions = columnHeaders;
        }

        /**
         * Prints the selected configuration.
         * @param sender The sender object that called the method.
         * @param e Print page event.
         */
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Real printing switches to points and scales by 0.72, since 1/100 inch times 0.72 is
            // one point: 100 units, or one inch, become 72 points. The preview keeps its default
            // units.
            if (!printDocument.PrintController.IsPreview)
            {
                // Mono places printed text in points, all else in 1/100 inch: the same 1/100 inch given in points.
                e.Graphics.PageUnit = GraphicsUnit.Point;
                e.Graphics.ResetTransform(); // Mono draws every page of a print on the same graphics.
                e.Graphics.ScaleTransform(0.72f, 0.72f);
            }
            // Each call starts at the page's top margin. A stage that does not fit sets
            // HasMorePages and returns, and the next call resumes the same stage on a fresh page.
            Rectangle reg = e.MarginBounds;
            float top = reg.Top;
            if (printCounter == 0)
            {
                if (!printerInited)
                {
                    // The caption plus 30 units of space must fit together with half the grid's
                    // screen height; otherwise the whole stage moves to the next page before
                    // anything is drawn.
                    float captionHeight = (e.Graphics.MeasureString(resourceManager.GetString("printCaption1"), new System.Drawing.Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point)).Height) + 30;
                    if (reg.Bottom - top < captionHeight + buildingBlocksSettingsChart.Height / 2)
                    {
                        e.HasMorePages = true;
                        return;
                    }
                    e.Graphics.DrawString(resourceManager.GetString("printCaption1"), new System.Drawing.Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point), new SolidBrush(Color.Black), new Point(e.MarginBounds.Left, (int)top));
                    top += captionHeight;
                    // The printer is created once per stage; printerInited stays true while its
                    // rows spill over pages, so the caption is drawn only on the first page.
                    dataGridViewPrinter = new DataGridViewPrinter(buildingBlocksSettingsChart, printDocument, false, true, "AR sequence", new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point), Color.Black, false,
                        buildingBlockSettingsRowCaptions, buildingBlockSettingsColumnCaptions);
                    printerInited = true;
                }
                dataGridViewPrinter.CurrentY = top;
                // A grid is begun only if at least half its screen height fits below top; with the
                // page bottom at 1025, top at 900 and a grid 300 high, 125 < 150, so the grid
                // starts on the next page.
                if (reg.Bottom - top < buildingBlocksSettingsChart.Height / 2)
                {
                    e.HasMorePages = true;
                    return;
                }
                // drawDataGridView returns true while rows remain, and the page then ends with
                // this stage still current.
                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    // When the grid is done, the stage advances, a gap is left below the grid and
                    // printerInited is reset, so the next stage sets itself up on this same page.
                    printCounter++;
                    top = dataGridViewPrinter.CurrentY + SPACE_BETWEEN_PRINT_CONTROLS;
                    printerInited = false;
                }
            }
            if (printCounter == 1)
            {
                if (!printerInited)
                {
                    // Captions are taken from the live column headers, so the printed headers
                    // include the user's comments.
                    string[] captions = new string[initSettingsColumnCaptions.Length];
                    for (int i = 0; i < captions.Length; i++)
                    {
                        captions[i] = initSettingsChart.Columns[i].HeaderText;
                    }
                    dataGridViewPrinter = new DataGridViewPrinter(initSettingsChart, printDocument, false, true, "Signals to initiate or block sequence inputs", new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point), Color.Black, false,
                         initSettingsRowCaptions, captions);
                    printerInited = true;
                }
                dataGridViewPrinter.CurrentY = top;
                if (reg.Bottom - top < initSettingsChart.Height / 2)
                {
                    e.HasMorePages = true;
                    return;
                }
                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    printCounter++;
                    top = dataGridViewPrinter.CurrentY + SPACE_BETWEEN_PRINT_CONTROLS;
                    printerInited = false;
                }
            }
            if (printCounter == 2)  // Print allow shot jump check box.
            {
                // The check box line needs only its screen height of room.
                if (reg.Bottom - top < allowShotJumpCheckBox.Height)
                {
                    e.HasMorePages = true;
                    return;
                }
                // A checked or unchecked icon from the resources is drawn at the left margin, with
                // the caption 5 units to the right of it.
                if (allowShotJumpCheckBox.Checked)
                {
                    Image img = (Image)resourceManager.GetObject("checkedIcon");
                    e.Graphics.DrawImage(img, (float)(e.MarginBounds.Left + 0),
                                top);
                    e.Graphics.DrawString(allowShotJumpCheckBox.Text, allowShotJumpCheckBox.Font, new SolidBrush(allowShotJumpCheckBox.ForeColor),
                        (float)(e.MarginBounds.Left + img.Width + 5), top, new StringFormat());
                }
                else
                {
                    Image img = (Image)resourceManager.GetObject("uncheckedIcon");
                    e.Graphics.DrawImage(img, (float)(e.MarginBounds.Left + 0),
                                top);
                    e.Graphics.DrawString(allowShotJumpCheckBox.Text, allowShotJumpCheckBox.Font, new SolidBrush(allowShotJumpCheckBox.ForeColor),
                        (float)(e.MarginBounds.Left + img.Width + 5), top, new StringFormat());
                }
                printCounter++;
                top = top + allowShotJumpCheckBox.Height + SPACE_BETWEEN_PRINT_CONTROLS;
                printerInited = false;
            }
            if (printCounter == 3)  // The simulation panel.
            {
                // The caption and the whole graph must fit together, because the panel is printed
                // as one image; otherwise this stage moves to the next page.
                float captionHeight = (e.Graphics.MeasureString(resourceManager.GetString("printCaption2"), new Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point)).Height) + 30;
                if (reg.Bottom - top < captionHeight + simulationGraphPanel.Height)
                {
                    e.HasMorePages = true;
                    return;
                }
                e.Graphics.DrawString(resourceManager.GetString("printCaption2"), new System.Drawing.Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point), new SolidBrush(Color.Black), new Point(e.MarginBounds.Left, (int)top));
                top += captionHeight;

                if (reg.Bottom - top < simulationGraphPanel.Height)
                {
                    e.HasMorePages = true;
                    return;
                }

                StringFormat stringFormat = new StringFormat();
                // Each button is redrawn with the same vertical spacing as on screen: first its
                // frame for the current state, then its back colour filled one unit inside the
                // frame so the frame edge stays visible.
                for (int i = 0; i < simulationInitButtons.Length; i++)
                {
                    if (simulationInitButtons[i].Checked)
                    {
                        ControlPaint.DrawButton(e.Graphics, e.MarginBounds.Left, (int)(top + i * (simulationInitButtons[i].Height + MARGIN_HEIGHT / 2)), simulationInitButtons[i].Width, simulationInitButtons[i].Height, ButtonState.Checked);
                    }
                    else
                    {
                        ControlPaint.DrawButton(e.Graphics, e.MarginBounds.Left, (int)(top + i * (simulationInitButtons[i].Height + MARGIN_HEIGHT / 2)), simulationInitButtons[i].Width, simulationInitButtons[i].Height, ButtonState.Normal);
                    }
                    e.Graphics.FillRectangle(new SolidBrush(simulationInitButtons[i].BackColor), e.MarginBounds.Left + 1, (int)(top + i * (simulationInitButtons[i].Height + MARGIN_HEIGHT / 2)) + 1, simulationInitButtons[i].Width - 2, simulationInitButtons[i].Height - 2);
                    SizeF buttonSize = e.Graphics.MeasureString(simulationInitButtons[i].Text, simulationInitButtons[i].Font);
                    // The text rectangle is centred vertically in the button by an offset of
                    // height / 2 - textHeight / 2, so a button 24 high with text 14 high gives an
                    // offset of 5.
                    RectangleF statusRectangle = new RectangleF(e.MarginBounds.Left,
                        (int)(top + i * (simulationInitButtons[i].Height + MARGIN_HEIGHT / 2)) + (simulationInitButtons[i].Height / 2 - buttonSize.Height / 2),
                        simulationInitButtons[i].Width, buttonSize.Height);
                    // Same alignment rule as on screen: text that is too wide is left aligned.
                    if (buttonSize.Width > simulationInitButtons[i].Width)
                    {
                        stringFormat.Alignment = StringAlignment.Near;
                    }
                    else
                    {
                        stringFormat.Alignment = StringAlignment.Center;
                    }
                    e.Graphics.DrawString(simulationInitButtons[i].Text, simulationInitButtons[i].Font, new SolidBrush(simulationInitButtons[i].ForeColor), statusRectangle, stringFormat);
                }
                // The graph panel is captured to a bitmap of its own size and drawn to the right
                // of the buttons, one margin past their width.
                Bitmap graphBitmap = new Bitmap(simulationGraphPanel.Width, simulationGraphPanel.Height);
                simulationGraphPanel.DrawToBitmap(graphBitmap, new Rectangle(0, 0, simulationGraphPanel.Width, simulationGraphPanel.Height));
                e.Graphics.DrawImage(graphBitmap, (float)(e.MarginBounds.Left + simulationInitButtons[0].Width + MARGIN_WIDTH), top);
                printCounter++;
                top = top + simulationGraphPanel.Height + SPACE_BETWEEN_PRINT_CONTROLS;
            }
            if (printCounter == 4)
            {
                if (!printerInited)
                {
                    // The initiation and blocking charts print with their stored row captions and
                    // the five shared column captions.
                    dataGridViewPrinter = new DataGridViewPrinter(initiationChart, printDocument, false, true, "Initiation chart", new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point), Color.Black, false,
                         initiationChartRowCaptions, initiationAndBlockingChartColumnCaptions);
                    printerInited = true;
                }
                dataGridViewPrinter.CurrentY = top;
                if (reg.Bottom - top < initiationChart.Height / 2)
                {
                    e.HasMorePages = true;
                    return;
                }
                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    printCounter++;
                    top = dataGridViewPrinter.CurrentY + SPACE_BETWEEN_PRINT_CONTROLS;
                    printerInited = false;
                }
            }
            if (printCounter == 5)
            {
                if (!printerInited)
                {
                    dataGridViewPrinter = new DataGridViewPrinter(blockingChart, printDocument, false, true, "Blocking chart", new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point), Color.Black, false,
                         blockingChartRowCaptions, initiationAndBlockingChartColumnCaptions);
                    printerInited = true;
                }
                dataGridViewPrinter.CurrentY = top;
                if (reg.Bottom - top < blockingChart.Height / 2)
                {
                    e.HasMorePages = true;
                    return;
                }
                bool more = dataGridViewPrinter.drawDataGridView(e.Graphics);
                if (more)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    printCounter++;
                    // The blocking chart is followed by a fixed 100-unit gap instead of
                    // SPACE_BETWEEN_PRINT_CONTROLS.
                    top = dataGridViewPrinter.CurrentY + 100;
                    printerInited = false;
                }
            }
            if (printCounter == 6)
            {
                if (!printerInited)
                {
                    // The caption height plus SPACE_BETWEEN_PRINT_CONTROLS must fit before the
                    // comment section begins; the text printer is created with the current top so
                    // it starts under the caption.
                    float captionHeight = (e.Graphics.MeasureString(resourceManager.GetString("printCaption3"), new System.Drawing.Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point)).Height) + 30;
                    if (reg.Bottom - top < captionHeight + SPACE_BETWEEN_PRINT_CONTROLS)
                    {
                        e.HasMorePages = true;
                        return;
                    }
                    e.Graphics.DrawString(resourceManager.GetString("printCaption3"), new System.Drawing.Font("Tahoma", 14, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point), new SolidBrush(Color.Black), new Point(e.MarginBounds.Left, (int)top));
                    top += captionHeight;
                    textBoxPrinter = new TextBoxPrinter(commentTextBox, printDocument, top);
                    printerInited = true;
                }
                // Print returns true while comment text remains, which ends the page with this
                // stage current; after the last page, printCounter reaches 7 and no stage runs.
                bool more = textBoxPrinter.Print(e.Graphics);
                if (more)
                {
                    e.HasMorePages = true;
                    return;
                }
                else
                {
                    printCounter++;
                    printerInited = false;
                }
            }
        }

        /**
         * The main entry point for the application.
         */
        [STAThread]
        public static void Main(string[] args)
        {
            // The STAThread attribute on Main gives Windows Forms the single-threaded apartment it
            // needs. Visual styles and the text rendering default are set before the first form
            // exists, and Run then shows MainForm and blocks until it closes.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args));
        }
    }
}
