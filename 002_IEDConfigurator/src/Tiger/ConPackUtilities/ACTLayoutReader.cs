using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Loads an ACT layout file (the places of the function blocks on the ACT sheets) and applies it to
    /// the functions of the IED's configuration data:
    /// <code>
    /// &lt;ACTLayout&gt;
    ///   &lt;Sheet name="Inputs"&gt;
    ///     &lt;FunctionBlock name="LD0.XGGIO110" x="40" y="80" /&gt;
    ///   &lt;/Sheet&gt;
    /// &lt;/ACTLayout&gt;
    /// </code>
    /// </summary>
    public class ACTLayoutReader
    {
        private readonly IPCMNavigatorStructureObject nso;

        /// <summary>
        /// Creates the reader for the IED of a node.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        public ACTLayoutReader(IPCMNavigatorStructureObject nso)
        {
            this.nso = nso;
        }

        /// <summary>
        /// Reads a layout file and places each function of the IED that the file names; the function
        /// blocks the IED does not have are reported.
        /// </summary>
        /// <param name="file">ACT layout file</param>
        /// <exception cref="XmlException">The file is not valid XML or not an ACT layout.</exception>
        public void ReadACTLayout(string file)
        {
            XmlDocument layout = new XmlDocument();
            layout.XmlResolver = null;
            layout.Load(file);
            if (layout.DocumentElement.LocalName != "ACTLayout")
                throw new XmlException(file + " is no ACT layout file.");

            Dictionary<string, IFunction> functions = new Dictionary<string, IFunction>();
            foreach (IFunction function in ConPackUtilities.GetIEDData(nso).Functions)
                functions[function.Name] = function;

            int placed = 0;
            List<string> unknown = new List<string>();
            foreach (XmlElement sheet in layout.DocumentElement.SelectNodes("Sheet"))
            {
                foreach (XmlElement block in sheet.SelectNodes("FunctionBlock"))
                {
                    IFunction function;
                    if (!functions.TryGetValue(block.GetAttribute("name"), out function))
                    {
                        unknown.Add(block.GetAttribute("name"));
                        continue;
                    }
                    function.Sheet = sheet.GetAttribute("name");
                    function.Position = new Point(XmlConvert.ToInt32(block.GetAttribute("x")), XmlConvert.ToInt32(block.GetAttribute("y")));
                    placed++;
                }
            }
            new PCMToolMessage("ACT layout of " + nso.Caption + " loaded from " + file + ": " + placed + " function(s) placed.", Category.Information);
            if (unknown.Count > 0)
                new PCMToolMessage("The ACT layout " + file + " names function blocks that " + nso.Caption + " does not have: " + string.Join(", ", unknown.ToArray()), Category.Warning);
        }
    }
}
