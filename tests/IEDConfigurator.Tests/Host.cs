/*
 * Test host that writes a project file into a new temporary folder and loads it into a PCMKernel.
 * The file contains a kernel element with the given attributes, a REF615 IED type whose IEDType
 * defaults to VER_A1, and the test's structure XML. It then registers and initializes a
 * TigerObject under that name. Standard error is redirected into Log before loading, and Dispose
 * restores it and deletes the folder.
 */
using System;
using System.IO;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;

namespace IEDConfigurator.Tests
{
    /// <summary>
    /// Joins the plug-in and the stand-in host as the example host does: a project file made for the test,
    /// the TigerObject registered and initialized; what the plug-in logs (standard error) is kept in Log.
    /// </summary>
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// The stream is captured at construction so that Dispose can put back the original.
        /// </summary>
        private readonly TextWriter standardError = Console.Error;
        private readonly StringWriter log = new StringWriter();

        public Host(string projectBody, string kernelAttributes = "")
        {
            // A GUID-named folder gives each host its own project file and data.
            Folder = Path.Combine(Path.GetTempPath(), "iedtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string file = Path.Combine(Folder, "project.xml");
            File.WriteAllText(file, "<project name=\"Test\"><kernel dataLocation=\"data\" " + kernelAttributes + "/>"
                + "<objectType name=\"REF615\" kind=\"IED\"><property name=\"IEDType\" default=\"VER_A1\"/></objectType>"
                + projectBody + "</project>");
            // The redirect happens before Load and Initialize so that anything written while
            // loading reaches Log.
            Console.SetError(log);
            Kernel = PCMProject.Load(file);
            Tiger = new TigerObject();
            // Registered under the same name as the objectType in the project file.
            Kernel.RegisterObjectType("REF615", Tiger);
            ((IPCMObjectType)Tiger).Initialize(Kernel);
        }

        public string Folder { get; private set; }

        public PCMKernel Kernel { get; private set; }

        public TigerObject Tiger { get; private set; }

        public string Log
        {
            get { return log.ToString(); }
        }

        /// <summary>The node with that caption in any structure.</summary>
        public IPCMNavigatorStructureObject Node(string caption)
        {
            // Returns the first match, with structures in navigator order and each searched depth
            // first, or null if no node has that caption.
            foreach (IPCMNavigatorStructure structure in Kernel.Navigator.GetStructures())
            {
                IPCMNavigatorStructureObject found = Find(structure.GetRoot(), caption);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static IPCMNavigatorStructureObject Find(IPCMNavigatorStructureObject nso, string caption)
        {
            // Pre-order: a node is matched before any of its children, so a duplicate caption
            // resolves to the outermost or earliest node.
            if (nso.Caption == caption)
                return nso;
            foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
            {
                IPCMNavigatorStructureObject found = Find(child, caption);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void Dispose()
        {
            Console.SetError(standardError);
            // An IOException during deletion is swallowed so that cleanup does not fail the test,
            // which can leave the folder behind. Other exceptions still propagate.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
