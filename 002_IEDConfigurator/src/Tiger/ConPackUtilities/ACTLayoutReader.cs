using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Loads an ACT layout file (XML: the positions of the function blocks on the ACT sheets)
    /// and applies it to the IED (its property ACTLayout).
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
        /// Reads a layout file and applies it to the IED.
        /// </summary>
        /// <param name="file">ACT layout file</param>
        /// <exception cref="XmlException">The file is not valid XML.</exception>
        public void ReadACTLayout(string file)
        {
            XmlDocument layout = new XmlDocument();
            layout.XmlResolver = null;
            layout.Load(file);
            ConPackUtilities.SetACTLayout(nso, layout.OuterXml);
            new PCMToolMessage("ACT layout of " + nso.Caption + " loaded from " + file + ".", Category.Information);
        }
    }
}
