// Stands in for DRAVEVIO.FI.Tiger.UpdateTool.UpdateTool, the maker's tool that updates an IED (a device
// operation: it brings the IED's firmware and configuration up to the connectivity package). The stand-in
// only reports on standard output what it would update for the node.

using System;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.Tiger.UpdateTool
{
    /// <summary>
    /// Updates the IED of a node; created by the "Update IED" verb.
    /// </summary>
    public class UpdateTool
    {
        /// <summary>
        /// Runs the update for the IED of a node.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        public UpdateTool(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = nso;
            while (iedNso != null && iedNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                iedNso = iedNso.GetParent();
            if (iedNso == null)
            {
                Console.WriteLine("UpdateTool: " + nso.Caption + " belongs to no IED; nothing to update.");
                return;
            }

            Console.WriteLine("UpdateTool: would update IED " + iedNso.Caption
                + " (order code " + PropertyText(iedNso, "OrderCode")
                + ", IED version " + PropertyText(iedNso, "IEDVersion")
                + ", connectivity package " + PropertyText(iedNso, "ConPackRevision")
                + ") at " + PropertyText(iedNso, "IP") + ".");
        }

        private static string PropertyText(IPCMNavigatorStructureObject nso, string name)
        {
            if (!nso.Dso.HasProperty(name))
                return "(no " + name + ")";
            object value = nso.Dso.GetPropertyValue(name);
            return value == null || value.ToString() == "" ? "(empty " + name + ")" : value.ToString();
        }
    }
}
