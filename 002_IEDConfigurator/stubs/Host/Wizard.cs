// Stands in for the PCM engineering framework (host): its configuration wizard form, which an object type
// opens for a new object. The stand-in shows the object and has Finish and Cancel buttons: Finish raises
// FinishClick and closes the wizard (DialogResult.OK), Cancel closes it (DialogResult.Cancel); closing
// raises FormClosed as any form does.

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
        private readonly Panel wizardControl;
        private readonly Button finishButton;
        private readonly Button cancelButton;

        public PCMConfigurationWizard(IPCMNavigatorStructureObject nso)
        {
            Text = "Configuration Wizard - " + nso.Caption;
            ClientSize = new Size(420, 200);

            wizardControl = new Panel();
            wizardControl.Dock = DockStyle.Fill;
            Label description = new Label();
            description.Dock = DockStyle.Fill;
            description.Padding = new Padding(12);
            description.Text = "Object: " + nso.Caption + "\r\nType: " + nso.PCMObjectType.Name
                + "\r\nStructure: " + nso.StructureType;
            wizardControl.Controls.Add(description);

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

        /// <summary>Finishes the wizard as the Finish button does.</summary>
        public void PerformFinish()
        {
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
