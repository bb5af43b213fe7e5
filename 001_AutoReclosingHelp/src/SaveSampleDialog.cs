using System.Drawing;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /**
     * SaveSampleDialog extends the Form class. The dialog asks the name under which the current settings are saved as a sample.
     */
    public class SaveSampleDialog : Form
    {
        private const int MARGIN_WIDTH = 10;
        private const int MARGIN_HEIGHT = 10;
        private const int FILE_NAME_TEXT_BOX_WIDTH = 260;

        private Label fileNameLabel;
        private TextBox fileNameTextBox;
        private Button okButton;
        private Button cancelButton;

        /**
         * True if the dialog was closed in any other way than with the OK button.
         */
        public bool Canceled
        {
            get
            {
                return DialogResult != DialogResult.OK;
            }
        }

        /**
         * The sample name written by the user, without leading and trailing white space.
         */
        public string FileName
        {
            get
            {
                return fileNameTextBox.Text.Trim();
            }
        }

        /**
         * Constructor
         * @param suggestedName The name that is shown in the text box when the dialog opens, e.g. the name of the last opened sample.
         * @param location The screen point at which the top of the dialog is centered horizontally.
         *
         * Creates the user interface of the dialog.
         */
        public SaveSampleDialog(string suggestedName, Point location)
        {
            Text = Dyn_AutoReclosingHelp.saveSampleDialogTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;

            // Label of the text box.
            fileNameLabel = new Label();
            fileNameLabel.Text = Dyn_AutoReclosingHelp.fileName;
            fileNameLabel.Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT);
            fileNameLabel.Width = FILE_NAME_TEXT_BOX_WIDTH;
            fileNameLabel.Height = fileNameLabel.PreferredHeight;
            Controls.Add(fileNameLabel);

            // Text box for the sample name.
            fileNameTextBox = new TextBox();
            fileNameTextBox.Text = suggestedName;
            fileNameTextBox.Location = new Point(MARGIN_WIDTH, fileNameLabel.Bottom + MARGIN_HEIGHT / 2);
            fileNameTextBox.Width = FILE_NAME_TEXT_BOX_WIDTH;
            Controls.Add(fileNameTextBox);

            // Cancel button at the right edge and OK button on its left side.
            cancelButton = new Button();
            cancelButton.Text = Dyn_AutoReclosingHelp.cancelButtonText;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(MARGIN_WIDTH + FILE_NAME_TEXT_BOX_WIDTH - cancelButton.Width, fileNameTextBox.Bottom + MARGIN_HEIGHT);

            okButton = new Button();
            okButton.Text = Dyn_AutoReclosingHelp.okButtonText;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(cancelButton.Left - MARGIN_WIDTH - okButton.Width, cancelButton.Top);

            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            ClientSize = new Size(FILE_NAME_TEXT_BOX_WIDTH + MARGIN_WIDTH * 2, cancelButton.Bottom + MARGIN_HEIGHT);
            Location = new Point(location.X - Width / 2, location.Y);
        }
    }
}
