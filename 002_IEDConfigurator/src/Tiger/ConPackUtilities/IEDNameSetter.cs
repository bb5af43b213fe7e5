using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The "Set IED name" dialog: edits the IED's SCL technical key (its IED name in SCL files).
    /// ShowDialog answers OK when the new name was stored, Retry when the name is not a valid
    /// IEC 61850 IED name (the dialog tells why when it is shown again), Abort when storing failed
    /// (e.g. another IED of the structure has that name already) and Cancel when the user canceled.
    /// </summary>
    public class IEDNameSetter : Form
    {
        /// <summary>IED property holding the SCL technical key (the IED name).</summary>
        public const string TECHNICAL_KEY_PROPERTY = "SCLTechnicalKey";

        // IEC 61850 tIEDName: a letter, then letters, digits and underscores, at most 64 characters.
        private static readonly Regex validName = new Regex("^[A-Za-z][A-Za-z0-9_]{0,63}$");

        private Label promptLabel;
        private TextBox nameBox;
        private Button okButton;
        private Button cancelButton;
        private IPCMNavigatorStructureObject iedNso = null;
        private string problem = "";

        /// <summary>
        /// Creates the dialog.
        /// </summary>
        public IEDNameSetter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the current SCL technical key of the node's IED.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="createIfMissing">true to let the name be set on an IED that has no technical key property yet</param>
        /// <returns>true when the IED name can be set</returns>
        public bool Initialize(IPCMNavigatorStructureObject nso, bool createIfMissing)
        {
            iedNso = ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null || iedNso.Dso == null)
                return false;

            if (iedNso.Dso.HasProperty(TECHNICAL_KEY_PROPERTY))
            {
                object key = iedNso.Dso.GetPropertyValue(TECHNICAL_KEY_PROPERTY);
                nameBox.Text = key == null ? "" : key.ToString();
            }
            else if (createIfMissing)
            {
                nameBox.Text = "";
            }
            else
            {
                return false;
            }

            problem = "";
            UpdatePrompt();
            return true;
        }

        private void InitializeComponent()
        {
            promptLabel = new Label();
            nameBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();

            promptLabel.Location = new Point(12, 9);
            promptLabel.Size = new Size(300, 44);

            nameBox.Location = new Point(12, 58);
            nameBox.Size = new Size(300, 20);
            nameBox.MaxLength = 64;

            okButton.Text = "OK";
            okButton.Location = new Point(156, 90);
            okButton.Size = new Size(75, 23);
            okButton.Click += new EventHandler(okButton_Click);

            cancelButton.Text = "Cancel";
            cancelButton.Location = new Point(237, 90);
            cancelButton.Size = new Size(75, 23);
            cancelButton.DialogResult = DialogResult.Cancel;

            Text = Dyn_TigerObject.dlgSetIEDName_caption;
            ClientSize = new Size(324, 125);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(promptLabel);
            Controls.Add(nameBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            UpdatePrompt();
        }

        private void UpdatePrompt()
        {
            promptLabel.Text = Dyn_TigerObject.dlgSetIEDName_text + (problem == "" ? "" : "\n" + problem);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string newName = nameBox.Text.Trim();
            if (!validName.IsMatch(newName))
            {
                problem = "\"" + newName + "\": an IED name starts with a letter and has only letters, digits and underscores (at most 64).";
                UpdatePrompt();
                DialogResult = DialogResult.Retry;
                return;
            }

            try
            {
                IPCMNavigatorStructureObject owner = FindIed(iedNso.Kernel.Navigator.GetStructure(iedNso.StructureType).GetRoot(), newName);
                if (owner != null)
                    throw new InvalidOperationException("The IED name " + newName + " is used by " + owner.Caption + ".");
                if (!iedNso.Dso.HasProperty(TECHNICAL_KEY_PROPERTY))
                    iedNso.Dso.CreatePropertySpec(new PropertySpec(TECHNICAL_KEY_PROPERTY, typeof(string)));
                iedNso.Dso.SetPropertyValue(TECHNICAL_KEY_PROPERTY, newName);
                problem = "";
                UpdatePrompt();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(Dyn_TigerObject.setIEDNameFailure + " " + ex.Message, Category.Error);
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>Finds another IED below nso whose SCL technical key is name (case-insensitive).</summary>
        private IPCMNavigatorStructureObject FindIed(IPCMNavigatorStructureObject nso, string name)
        {
            if (nso.Dso != iedNso.Dso && nso.Dso.DataStructureObjectType == DataStructureObjectType.IED && nso.Dso.HasProperty(TECHNICAL_KEY_PROPERTY)
                && string.Compare(Convert.ToString(nso.Dso.GetPropertyValue(TECHNICAL_KEY_PROPERTY)), name, StringComparison.InvariantCultureIgnoreCase) == 0)
                return nso;
            foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
            {
                IPCMNavigatorStructureObject found = FindIed(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
