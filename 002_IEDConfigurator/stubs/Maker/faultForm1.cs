// Stands in for DRAVEVIO.FI.FaultRecordTool.faultForm1, the window of the maker's Fault Record Tool.
// The stand-in lists the fault records of the IED read from the connectivity package's FaultRecords.xml:
//   <FaultRecords>
//     <FaultRecord ied="REF615_1" time="2010-05-04T10:22:31" fault="Phase A overcurrent" ... />
//   </FaultRecords>
// A record belongs to the IED whose caption its ied attribute names; a record without ied belongs to
// every IED. Every attribute but ied is a column.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.FaultRecordTool
{
    /// <summary>
    /// The Fault Record Tool window of one IED.
    /// </summary>
    public class faultForm1 : Form
    {
        private ListView recordList;
        private Label statusLabel;

        /// <summary>
        /// Creates the window and reads the IED's fault records.
        /// </summary>
        /// <param name="nso">IED node</param>
        /// <param name="faultRecordsFile">Path of FaultRecords.xml</param>
        public faultForm1(IPCMNavigatorStructureObject nso, string faultRecordsFile)
        {
            recordList = new ListView();
            statusLabel = new Label();

            recordList.View = View.Details;
            recordList.FullRowSelect = true;
            recordList.GridLines = true;
            recordList.Dock = DockStyle.Fill;
            statusLabel.Dock = DockStyle.Bottom;
            statusLabel.Height = 20;

            Text = "Fault Record Tool - " + nso.Caption;
            ClientSize = new Size(600, 300);
            Controls.Add(recordList);
            Controls.Add(statusLabel);

            statusLabel.Text = LoadRecords(nso.Caption, faultRecordsFile);
        }

        private string LoadRecords(string iedName, string faultRecordsFile)
        {
            if (!File.Exists(faultRecordsFile))
                return "No fault records: " + faultRecordsFile + " was not found.";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(faultRecordsFile);
            }
            catch (XmlException e)
            {
                return "No fault records: " + faultRecordsFile + " is not valid XML (" + e.Message + ").";
            }

            List<XmlElement> records = new List<XmlElement>();
            List<string> columns = new List<string>();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                XmlElement record = node as XmlElement;
                if (record == null || record.LocalName != "FaultRecord")
                    continue;
                if (record.HasAttribute("ied") && string.Compare(record.GetAttribute("ied"), iedName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    continue;
                records.Add(record);
                foreach (XmlAttribute attribute in record.Attributes)
                {
                    if (attribute.Name != "ied" && !columns.Contains(attribute.Name))
                        columns.Add(attribute.Name);
                }
            }

            foreach (string column in columns)
                recordList.Columns.Add(column, 120);
            foreach (XmlElement record in records)
            {
                string[] cells = new string[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                    cells[i] = record.GetAttribute(columns[i]);
                recordList.Items.Add(new ListViewItem(cells));
            }
            return records.Count + " fault record(s) of " + iedName + ".";
        }
    }
}
