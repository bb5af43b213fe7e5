using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /**
     * GettingStartedDialog extends the Form class. The dialog shows the getting started guide of the application.
     * The guide is written as an HTML page, with its images saved as files beside it, into the saved settings folder
     * and the page is shown in a web browser control.
     */
    public class GettingStartedDialog : Form
    {
        private const string GUIDE_FILE_NAME = "GettingStarted.html";
        private const string BUILDING_BLOCKS_IMAGE_FILE_NAME = "buildingBlocks.png";
        private const string INIT_BLK_SETTINGS_IMAGE_FILE_NAME = "initBlkSettings.png";
        private const string ALLOW_SHOT_JUMP_IMAGE_FILE_NAME = "allowShotJumpImage.png";
        private const string SIMULATION_GRAPH_IMAGE_FILE_NAME = "simulationGraph.png";
        private const string SIMULATION_CHARTS_IMAGE_FILE_NAME = "simulationCharts.png";

        private WebBrowser guideBrowser;
        private string savedSettingsFolder;

        /**
         * Constructor
         * @param savedSettingsFolder The folder into which the guide page and its images are written.
         * @param screenSize The width (X) and height (Y) of the screen working area. The dialog is centered on it.
         *
         * Creates the user interface of the dialog. The guide is written and opened when the dialog is loaded.
         */
        public GettingStartedDialog(string savedSettingsFolder, Point screenSize)
        {
            this.savedSettingsFolder = savedSettingsFolder;

            Text = Dyn_AutoReclosingHelp.gettingStartedDialogTitle;
            Icon = Dyn_AutoReclosingHelp.PCM_Icon;
            TopMost = true; // The main form is on top by default and would otherwise cover the guide.
            StartPosition = FormStartPosition.Manual;
            Size = new Size(screenSize.X / 2, screenSize.Y * 3 / 4);
            Location = new Point((screenSize.X - Width) / 2, (screenSize.Y - Height) / 2);

            guideBrowser = new WebBrowser();
            guideBrowser.Dock = DockStyle.Fill;
            Controls.Add(guideBrowser);

            Load += new EventHandler(GettingStartedDialog_Load);
        }

        /**
         * Writes the guide and opens it in the web browser control.
         * If that fails, an error message is shown and the dialog is closed.
         * @param sender never used
         * @param e never used
         */
        private void GettingStartedDialog_Load(object sender, EventArgs e)
        {
            try
            {
                string guideFile = writeGuide();
                guideBrowser.Navigate(new Uri(guideFile));
            }
            catch (Exception)
            {
                MessageBox.Show(this, Dyn_AutoReclosingHelp.openGettingStartedError, Dyn_AutoReclosingHelp.error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        /**
         * Writes the guide page and its images into the saved settings folder. The folder is created if it does not exist.
         * @return The full path of the guide page.
         */
        private string writeGuide()
        {
            if (!Directory.Exists(savedSettingsFolder))
            {
                Directory.CreateDirectory(savedSettingsFolder);
            }

            saveGuideImage(Dyn_AutoReclosingHelp.buildingBlocks, BUILDING_BLOCKS_IMAGE_FILE_NAME);
            saveGuideImage(Dyn_AutoReclosingHelp.initBlkSettings, INIT_BLK_SETTINGS_IMAGE_FILE_NAME);
            saveGuideImage(Dyn_AutoReclosingHelp.allowShotJumpImage, ALLOW_SHOT_JUMP_IMAGE_FILE_NAME);
            saveGuideImage(Dyn_AutoReclosingHelp.simulationGraph, SIMULATION_GRAPH_IMAGE_FILE_NAME);
            saveGuideImage(Dyn_AutoReclosingHelp.simulationCharts, SIMULATION_CHARTS_IMAGE_FILE_NAME);

            string guideFile = Path.GetFullPath(savedSettingsFolder + Path.DirectorySeparatorChar + GUIDE_FILE_NAME);
            File.WriteAllText(guideFile, createGuideHtml(), new UTF8Encoding(false));
            return guideFile;
        }

        /**
         * Saves an image of the guide as a PNG file into the saved settings folder.
         * @param image The image to be saved. The image is disposed after saving.
         * @param fileName The name of the image file.
         */
        private void saveGuideImage(Bitmap image, string fileName)
        {
            using (image)
            {
                image.Save(savedSettingsFolder + Path.DirectorySeparatorChar + fileName, ImageFormat.Png);
            }
        }

        /**
         * Creates the guide page. The captions and text blocks of the guide are HTML fragments from the resources;
         * each caption becomes a heading and each text block a paragraph, and the images are referenced by their file names.
         * @return The HTML text of the guide page.
         */
        private string createGuideHtml()
        {
            StringBuilder html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html>\n<head>\n");
            html.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\n");
            html.Append("<title>" + WebUtility.HtmlEncode(Dyn_AutoReclosingHelp.gettingStartedDialogTitle) + "</title>\n");
            html.Append("</head>\n<body style=\"font-family: Tahoma, Arial, sans-serif; font-size: 10pt;\">\n");

            // Chapter 1: Building blocks.
            appendCaption(html, Dyn_AutoReclosingHelp.gettingStartedHTMLCaption1);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter1_Block1);
            appendImage(html, BUILDING_BLOCKS_IMAGE_FILE_NAME);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter1_Block2);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter1_Block3);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter1_Block4);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter1_Block5);

            // Chapter 2: Initiation and blocking signals.
            appendCaption(html, Dyn_AutoReclosingHelp.gettingStartedHTMLCaption2);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter2_Block1);
            appendImage(html, INIT_BLK_SETTINGS_IMAGE_FILE_NAME);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter2_Block2);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter2_Block3);

            // Chapter 3: Allow shot jump.
            appendCaption(html, Dyn_AutoReclosingHelp.gettingStartedHTMLCaption3);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter3_Block1);
            appendImage(html, ALLOW_SHOT_JUMP_IMAGE_FILE_NAME);

            // Chapter 4: Simulation and charts.
            appendCaption(html, Dyn_AutoReclosingHelp.gettingStartedHTMLCaption4);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block1);
            appendImage(html, SIMULATION_GRAPH_IMAGE_FILE_NAME);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block2);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block3);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block4);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block5);
            appendImage(html, SIMULATION_CHARTS_IMAGE_FILE_NAME);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block6);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block7);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block8);
            appendBlock(html, Dyn_AutoReclosingHelp.gettingStartedHTMLChapter4_Block9);

            html.Append("</body>\n</html>\n");
            return html.ToString();
        }

        /**
         * Appends a chapter caption to the guide page as a heading.
         * @param html The guide page.
         * @param caption The HTML fragment of the caption.
         */
        private void appendCaption(StringBuilder html, string caption)
        {
            html.Append("<h2>" + caption + "</h2>\n");
        }

        /**
         * Appends a text block to the guide page as a paragraph.
         * @param html The guide page.
         * @param block The HTML fragment of the text block.
         */
        private void appendBlock(StringBuilder html, string block)
        {
            html.Append("<p>" + block + "</p>\n");
        }

        /**
         * Appends an image saved beside the guide page to the guide page.
         * @param html The guide page.
         * @param fileName The name of the image file.
         */
        private void appendImage(StringBuilder html, string fileName)
        {
            html.Append("<p><img src=\"" + fileName + "\" alt=\"\"></p>\n");
        }
    }
}
