using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Saves the IED's current ACT layout (the places of the functions of its configuration data on the
    /// ACT sheets) to a file, in the format ACTLayoutReader reads.
    /// </summary>
    public class ACTLayoutWriter
    {
        private readonly IPCMNavigatorStructureObject nso;

        /// <summary>
        /// Creates the writer for the IED of a node.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        public ACTLayoutWriter(IPCMNavigatorStructureObject nso)
        {
            this.nso = nso;
        }

        /// <summary>
        /// Writes the places of the IED's placed functions to a file, sheet by sheet.
        /// </summary>
        /// <param name="file">File to write</param>
        /// <exception cref="InvalidOperationException">No function of the IED is placed on a sheet.</exception>
        public void WriteACTLayout(string file)
        {
            XmlDocument layout = new XmlDocument();
            XmlElement root = (XmlElement)layout.AppendChild(layout.CreateElement("ACTLayout"));
            Dictionary<string, XmlElement> sheets = new Dictionary<string, XmlElement>();
            foreach (IFunction function in ConPackUtilities.GetIEDData(nso).Functions)
            {
                if (function.Sheet == null)
                    continue;
                XmlElement sheet;
                if (!sheets.TryGetValue(function.Sheet, out sheet))
                {
                    sheet = (XmlElement)root.AppendChild(layout.CreateElement("Sheet"));
                    sheet.SetAttribute("name", function.Sheet);
                    sheets.Add(function.Sheet, sheet);
                }
                XmlElement block = (XmlElement)sheet.AppendChild(layout.CreateElement("FunctionBlock"));
                block.SetAttribute("name", function.Name);
                block.SetAttribute("x", XmlConvert.ToString(function.Position.X));
                block.SetAttribute("y", XmlConvert.ToString(function.Position.Y));
            }
            if (sheets.Count == 0)
                throw new InvalidOperationException(nso.Caption + " has no function placed on an ACT sheet: no ACT layout to save.");

            layout.Save(file);
            new PCMToolMessage("ACT layout of " + nso.Caption + " saved to " + file + ".", Category.Information);
        }
    }
}
