using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
    /// <summary>
    /// SCL type data of a REF615 IED for the frames between 2.0 and 2.4.
    /// </summary>
    public class SCLTypeData_2 : SCLTypeData
    {
        /// <summary>
        /// Creates the SCL type data of an IED.
        /// </summary>
        /// <param name="nso">IED node</param>
        /// <param name="tempFolders">List of the temporary folders to remove later (created when null); the work folder is added</param>
        /// <param name="adDocument">The IED's AD document</param>
        public SCLTypeData_2(IPCMNavigatorStructureObject nso, ref List<string> tempFolders, XmlDocument adDocument)
            : base(nso, ref tempFolders, adDocument)
        {
        }
    }
}
