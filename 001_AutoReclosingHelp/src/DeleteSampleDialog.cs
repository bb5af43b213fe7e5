using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AutoReclosingHelp
{
    /**
     * DeleteSampleDialog extends the Form class. The dialog lists the saved samples, lets the user select the samples to
     * be deleted and deletes their files from the samples folder after the user has confirmed the deletion.
     */
    public class DeleteSampleDialog : Form
    {
        private const int MARGIN_WIDTH = 10;
        private const int MARGIN_HEIGHT = 10;
        private const int SAMPLE_LIST_WIDTH = 260;
        private const int SAMPLE_LIST_HEIGHT = 180;

        private Label selectSamplesLabel;
        private CheckedListBox sampleCheckedListBox;
        private Button deleteButton;
        private Button cancelButton;

        private string samplesFolder;

        /**
         * Constructor
         * @param sampleFileNames The file names (without the folder) of the samples that can be deleted.
         * @param samplesFolder The folder that contains the sample files.
         * @param location The screen point at which the top of the dialog is centered horizontally.
         *
         * Creates the user interface of the dialog.
         */
        public DeleteSampleDialog(ArrayList sampleFileNames, string samplesFolder, Point location)
        {
            this.samplesFolder = samplesFolder;

            Text = Dyn_AutoReclosingHelp.deleteSampleDialogTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;

            // Label of the sample list.
            selectSamplesLabel = new Label();
            selectSamplesLabel.Text = Dyn_AutoReclosingHelp.selectSamplesToBeDeleted;
            selectSamplesLabel.Location = new Point(MARGIN_WIDTH, MARGIN_HEIGHT);
            selectSamplesLabel.Width = SAMPLE_LIST_WIDTH;
            selectSamplesLabel.Height = selectSamplesLabel.PreferredHeight;
            Controls.Add(selectSamplesLabel);

            // List of the samples with a check box for each sample.
            sampleCheckedListBox = new CheckedListBox();
            sampleCheckedListBox.CheckOnClick = true;
            sampleCheckedListBox.IntegralHeight = false;
            sampleCheckedListBox.Items.AddRange(sampleFileNames.ToArray());
            sampleCheckedListBox.Location = new Point(MARGIN_WIDTH, selectSamplesLabel.Bottom + MARGIN_HEIGHT / 2);
            sampleCheckedListBox.Size = new Size(SAMPLE_LIST_WIDTH, SAMPLE_LIST_HEIGHT);
            sampleCheckedListBox.ItemCheck += new ItemCheckEventHandler(sampleCheckedListBox_ItemCheck);
            Controls.Add(sampleCheckedListBox);

            // Cancel button at the right edge and delete button on its left side.
            cancelButton = new Button();
            cancelButton.Text = Dyn_AutoReclosingHelp.cancelButtonText;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(MARGIN_WIDTH + SAMPLE_LIST_WIDTH - cancelButton.Width, sampleCheckedListBox.Bottom + MARGIN_HEIGHT);

            deleteButton = new Button();
            deleteButton.Text = Dyn_AutoReclosingHelp.deleteButtonText;
            deleteButton.Enabled = false; // Enabled when at least one sample is selected.
            deleteButton.Location = new Point(cancelButton.Left - MARGIN_WIDTH - deleteButton.Width, cancelButton.Top);
            deleteButton.Click += new EventHandler(deleteButton_Click);

            Controls.Add(deleteButton);
            Controls.Add(cancelButton);
            CancelButton = cancelButton;

            ClientSize = new Size(SAMPLE_LIST_WIDTH + MARGIN_WIDTH * 2, cancelButton.Bottom + MARGIN_HEIGHT);
            Location = new Point(location.X - Width / 2, location.Y);
        }

        /**
         * Enables the delete button when at least one sample is selected.
         * The event is raised before the check state of the item changes, so the new state is taken from the event.
         * @param sender never used
         * @param e The check state change of the item.
         */
        private void sampleCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            int checkedCount = sampleCheckedListBox.CheckedItems.Count;
            if (e.CurrentValue != CheckState.Checked && e.NewValue == CheckState.Checked)
            {
                checkedCount++;
            }
            else if (e.CurrentValue == CheckState.Checked && e.NewValue != CheckState.Checked)
            {
                checkedCount--;
            }
            deleteButton.Enabled = checkedCount > 0;
        }

        /**
         * Asks the user to confirm the deletion of the selected samples, deletes them and closes the dialog.
         * If the user does not confirm, the dialog stays open.
         * @param sender never used
         * @param e never used
         */
        private void deleteButton_Click(object sender, EventArgs e)
        {
            string confirmationText = Dyn_AutoReclosingHelp.confirmSampleFilesDeleteText + Environment.NewLine;
            foreach (object sampleFileName in sampleCheckedListBox.CheckedItems)
            {
                confirmationText += Environment.NewLine + "'" + sampleFileName + "'";
            }
            if (MessageBox.Show(this, confirmationText, Dyn_AutoReclosingHelp.confirmSampleFilesDeleteCaption, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                deleteSelectedSampleFiles();
                DialogResult = DialogResult.OK;
            }
        }

        /**
         * Deletes the files of the selected samples from the samples folder.
         * An error message naming the sample is shown for each file that could not be deleted.
         */
        private void deleteSelectedSampleFiles()
        {
            foreach (object sampleFileName in sampleCheckedListBox.CheckedItems)
            {
                try
                {
                    File.Delete(samplesFolder + Path.DirectorySeparatorChar + sampleFileName);
                }
                catch (Exception)
                {
                    MessageBox.Show(this, Dyn_AutoReclosingHelp.deleteSampleError + Environment.NewLine + "'" + sampleFileName + "'",
                        Dyn_AutoReclosingHelp.error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
