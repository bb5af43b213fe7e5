using System;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Saves the IED's current ACT layout (its property ACTLayout) to a file.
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
        /// Writes the IED's layout to a file.
        /// </summary>
        /// <param name="file">File to write</param>
        /// <exception cref="InvalidOperationException">The IED has no ACT layout.</exception>
        public void WriteACTLayout(string file)
        {
            string layoutText = ConPackUtilities.GetACTLayout(nso);
            if (layoutText == "")
                throw new InvalidOperationException(nso.Caption + " has no ACT layout to save.");

            XmlDocument layout = new XmlDocument();
            layout.XmlResolver = null;
            layout.LoadXml(layoutText);
            layout.Save(file);
            new PCMToolMessage("ACT layout of " + nso.Caption + " saved to " + file + ".", Category.Information);
        }
    }
}
