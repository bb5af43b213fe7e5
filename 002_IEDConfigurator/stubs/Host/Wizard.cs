// Stands in for the PCM engineering framework (host): its configuration wizard form, which an object type
// opens for a new object. The stand-in shows the object, a box for the configuration file (SCL) to import
// and Finish and Cancel buttons: Finish imports the file when one is given (the object type's
// IPCMConfigurationWizardBroker.ImportConfigurationFromWizard), raises FinishClick and closes the wizard
// (DialogResult.OK); Cancel closes it (DialogResult.Cancel); closing raises FormClosed as any form does.

using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    /// <summary>The object type's own wizard pages.</summary>
    public interface IPCMConfigurationWizard
    {
    }

    public interface IPCMConfigurationWizardBroker
    {
        IPCMConfigurationWizard GetConfigurationWizard();

        /// <summary>Imports the configuration file chosen in the wizard into the object.</summary>
        void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string fileName);
    }

    public class PCMConfigurationWizard : Form
    {
        private readonly IPCMNavigatorStructureObject nso;
        private readonly Panel wizardControl;
        private readonly TextBox fileBox;
        private readonly Button finishButton;
        private readonly Button cancelButton;

        public PCMConfigurationWizard(IPCMNavigatorStructureObject nso)
        {
            this.nso = nso;
            Text = "Configuration Wizard - " + nso.Caption;
            ClientSize = new Size(420, 200);

            wizardControl = new Panel();
            wizardControl.Dock = DockStyle.Fill;
            Label description = new Label();
            description.Dock = DockStyle.Fill;
            description.Padding = new Padding(12);
            description.Text = "Object: " + nso.Caption + "\r\nType: " + nso.PCMObjectType.Name
                + "\r\nStructure: " + nso.StructureType;
            Label fileLabel = new Label();
            fileLabel.Dock = DockStyle.Bottom;
            fileLabel.Height = 20;
            fileLabel.Padding = new Padding(12, 0, 12, 0);
            fileLabel.Text = "Configuration file to import (.cid), empty for none:";
            fileBox = new TextBox();
            fileBox.Dock = DockStyle.Bottom;
            wizardControl.Controls.Add(description);
            wizardControl.Controls.Add(fileLabel);
            wizardControl.Controls.Add(fileBox);

            finishButton = new Button();
            finishButton.Text = "Finish";
            finishButton.Click += new EventHandler(finishButton_Click);
            cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(finishButton);

            Controls.Add(wizardControl);
            Controls.Add(buttons);
            AcceptButton = finishButton;
            CancelButton = cancelButton;
        }

        /// <summary>State of the wizard's Next button (the stand-in's wizard has a single page).</summary>
        public Crownwood.DotNetMagic.Controls.Status EnableNextButton { get; set; }

        /// <summary>Raised when the user finishes the wizard.</summary>
        public event EventHandler FinishClick;

        /// <summary>The control holding the wizard's pages.</summary>
        public Control GetWizardControl()
        {
            return wizardControl;
        }

        /// <summary>The configuration file chosen in the wizard, empty for none.</summary>
        public string ConfigurationFile
        {
            get { return fileBox.Text.Trim(); }
            set { fileBox.Text = value; }
        }

        /// <summary>Finishes the wizard as the Finish button does.</summary>
        public void PerformFinish()
        {
            IPCMConfigurationWizardBroker broker = nso.PCMObjectType as IPCMConfigurationWizardBroker;
            if (ConfigurationFile != "" && broker != null)
                broker.ImportConfigurationFromWizard(nso, System.IO.Path.GetFullPath(ConfigurationFile));
            EventHandler handler = FinishClick;
            if (handler != null)
                handler(this, EventArgs.Empty);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void finishButton_Click(object sender, EventArgs e)
        {
            PerformFinish();
        }
    }
}
