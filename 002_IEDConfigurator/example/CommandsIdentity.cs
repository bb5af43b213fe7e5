// Example-host commands of the object type's properties, the project's life and the type data memory:
//
//   properties <node>             both property sets the framework asks for: IPCMObjectType.GetProperties
//                                 (the object type's own, globalized) and IPCMObjectType_v2.GetProperties
//                                 (the object behind the node's property grid); each property with its
//                                 category, display name, value and whether it is shown
//   attributes <node>             IPCMObjectType_v2.InitializePropertyAttributes for the node's data object,
//                                 then the node's properties with whether they are shown
//   session <node>                the project's life as the framework runs it: what Initialize's one-time
//                                 clean-up left under <PCMDataLocation>/FIConPackImportedCID, then ProjectOpen
//                                 (DEFAULT), OpenProjectPost, ProjectClose, CloseProjectPost; after each step
//                                 the handlers subscribed to the CDS resync event and the node
//   typedata <node> <step> ...    the object type's type data of the node's IED, step by step:
//                                   params        the node's parameter type data (GetParameters), told
//                                                 as read anew or the same objects as the last time
//                                   release       IPCMCDSMemoryHandling.ReleaseTypedataReferences(node)
//                                   release-pads  IPCMPaDSMemoryHandling.ReleaseTypedataReferences(node)
//                                   dispose       Dispose() of the object type, with the handlers
//                                                 subscribed to the project data server's events before
//                                                 and after

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;

namespace ExampleHost
{
    public static partial class Program
    {
        private static IParameterTypeData[] lastParameters;

        private static void Command_Properties(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            Console.WriteLine("IPCMObjectType.GetProperties:");
            PrintProperties(((IPCMObjectType)objectType).GetProperties(nso), objectType);
            object grid = ((IPCMObjectType_v2)objectType).GetProperties(nso);
            Console.WriteLine("IPCMObjectType_v2.GetProperties: " + (grid == null ? "(null)" : grid.GetType().Name));
            if (grid != null)
                PrintProperties(TypeDescriptor.GetProperties(grid), grid);
        }

        private static void Command_Attributes(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            ((IPCMObjectType_v2)objectType).InitializePropertyAttributes(nso.Dso, objectType);
            Console.WriteLine("node " + nso.Caption + ", IEDType = " + nso.Dso.GetPropertyValue("IEDType"));
            foreach (PropertySpec spec in ((PropertyBag)nso.Dso.GetPropertyTable()).Properties)
            {
                BrowsableAttribute browsable = spec.Attributes.OfType<BrowsableAttribute>().FirstOrDefault();
                Console.WriteLine("  " + spec.Name + (browsable == null || browsable.Browsable ? " shown" : " hidden"));
            }
        }

        private static void Command_Session(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            ProjectDataServer pds = (ProjectDataServer)kernel.ProjectDataServer;
            string imported = Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID");
            Console.WriteLine("files under " + imported + " after Initialize:");
            if (Directory.Exists(imported))
            {
                foreach (string file in Directory.GetFiles(imported, "*", SearchOption.AllDirectories).OrderBy(f => f))
                    Console.WriteLine("  " + file.Substring(imported.Length + 1));
            }
            PrintSession("loaded", nso);
            ((IPCMProjectHooks)objectType).ProjectOpen("localhost", pds.ProjectName, "", HookPhase.DEFAULT);
            PrintSession("ProjectOpen (DEFAULT)", nso);
            pds.RaiseOpenProjectPost();
            PrintSession("OpenProjectPost", nso);
            ((IPCMProjectHooks)objectType).ProjectClose("localhost", pds.ProjectName, "", HookPhase.DEFAULT);
            pds.RaiseCloseProjectPost();
            PrintSession("ProjectClose, CloseProjectPost", nso);
        }

        private static void Command_Typedata(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            foreach (string step in args.Skip(1))
            {
                Console.WriteLine("> " + step);
                switch (step)
                {
                    case "params":
                        IParameterTypeData[] parameters = ((IPCMParameterTypeDataBroker)objectType).GetParameters(nso);
                        if (parameters == null)
                            Console.WriteLine("  no parameters");
                        else
                            Console.WriteLine("  " + parameters.Length + " parameters (" + string.Join(", ", parameters.Take(2).Select(p => p.NativeName)) + ", ...), "
                                + (lastParameters != null && parameters.Length > 0 && parameters.All(p => lastParameters.Contains(p)) ? "the same objects as before (cached)" : "read anew"));
                        lastParameters = parameters;
                        break;
                    case "release":
                        ((IPCMCDSMemoryHandling)objectType).ReleaseTypedataReferences(nso);
                        break;
                    case "release-pads":
                        ((IPCMPaDSMemoryHandling)objectType).ReleaseTypedataReferences(nso);
                        break;
                    case "dispose":
                        ProjectDataServer pds = (ProjectDataServer)kernel.ProjectDataServer;
                        Console.WriteLine("  project data server subscribers before: " + string.Join(", ", pds.Subscribers));
                        objectType.Dispose();
                        Console.WriteLine("  project data server subscribers after: " + string.Join(", ", pds.Subscribers));
                        break;
                    default:
                        Console.Error.WriteLine("Unknown step: " + step);
                        return;
                }
            }
        }

        private static void PrintProperties(PropertyDescriptorCollection properties, object owner)
        {
            foreach (PropertyDescriptor property in properties)
            {
                object value = property.GetValue(owner);
                Console.WriteLine("  " + property.Name + " [" + property.Category + "] \"" + property.DisplayName + "\" = "
                    + (value is Array ? "(" + ((Array)value).Length + " items)" : value ?? "(null)") + (property.IsBrowsable ? "" : " (hidden)"));
            }
        }

        private static void PrintSession(string step, IPCMNavigatorStructureObject nso)
        {
            PCMConfigurationDataServer cds = (PCMConfigurationDataServer)kernel.GetServiceTool("ConfigurationDataServer");
            Console.WriteLine("> " + step + "; CDS resync subscribers: " + string.Join(", ", cds.ResyncSubscribers));
            PrintNode(nso);
        }
    }
}
