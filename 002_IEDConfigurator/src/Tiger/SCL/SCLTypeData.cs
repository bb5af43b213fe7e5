using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
    /// <summary>
    /// SCL type data of a REF615 IED, built from the IED and its application design (AD) document
    /// (frame 2.0). It works in a temporary folder of its own, which holds its copy of the AD
    /// document (when the document is loaded); the folder is recorded in the list the object type
    /// passes, which removes it.
    /// </summary>
    public class SCLTypeData : ISCLTypeData
    {
        /// <summary>File name of the AD document copy in the work folder.</summary>
        public const string AD_COPY_FILE = "ad.xml";

        private readonly IPCMNavigatorStructureObject nso;
        private readonly XmlDocument adDocument;
        private readonly string workFolder;

        /// <summary>
        /// Creates the SCL type data of an IED.
        /// </summary>
        /// <param name="nso">IED node</param>
        /// <param name="tempFolders">List of the temporary folders to remove later (created when null); the work folder is added</param>
        /// <param name="adDocument">The IED's AD document</param>
        public SCLTypeData(IPCMNavigatorStructureObject nso, ref List<string> tempFolders, XmlDocument adDocument)
        {
            if (adDocument == null)
                throw new ArgumentNullException("adDocument");
            this.nso = nso;
            this.adDocument = adDocument;

            workFolder = Path.Combine(Path.GetTempPath(), "REF615_SCL_" + nso.GuidValue.ToString("N") + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workFolder);
            if (tempFolders == null)
                tempFolders = new List<string>();
            tempFolders.Add(workFolder);
            if (adDocument.DocumentElement != null)
                adDocument.Save(Path.Combine(workFolder, AD_COPY_FILE));
        }

        /// <summary>IED node the type data belongs to.</summary>
        public IPCMNavigatorStructureObject Nso
        {
            get { return nso; }
        }

        /// <summary>The IED's application design document.</summary>
        public XmlDocument ADDocument
        {
            get { return adDocument; }
        }

        /// <summary>Temporary folder the type data works in.</summary>
        public string WorkFolder
        {
            get { return workFolder; }
        }
    }
}
