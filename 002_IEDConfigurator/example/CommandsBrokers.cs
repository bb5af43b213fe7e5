// Example-host commands of the framework's tools asking the object type for their dispatchers and type
// data, and of the configuration data server's resync event:
//
//   brokers <node>                calls every dispatcher, type-data and interface-version getter of the
//                                 object type for the node and prints what came back (class and values)
//   scl <step> [<step> ...]       the SCL type data and its memory handling, step by step:
//                                   <node>              GetSCLTypeData(node)
//                                   <node>=<AD file>    sets the IED's ADFilePath through the host
//                                   transaction:<node>  GetTransactionDispatcher(node)
//                                   dispose             Dispose() of the object type
//                                 the AD documents and work folders are numbered (the same number is the
//                                 same loaded document); after each step the work folders still there
//                                 are printed
//   resync <tool name> <node> [<function> ...] [closed]
//                                 opens the project (ProjectOpen hook and OpenProjectPost event), closes it
//                                 again when "closed" is given; the tool adds the functions given to the
//                                 node's configuration data (CDS), then the CDS raises CDSResyncControlsEvent
//                                 from the tool for the node; prints the node before and after

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;

namespace ExampleHost
{
    public static partial class Program
    {
        private static readonly List<XmlDocument> adDocuments = new List<XmlDocument>();
        private static readonly List<string> workFolders = new List<string>();

        private static void Command_Brokers(string[] args)
        {
            string node = args[0];
            string[] getters =
            {
                "GetParameterDispatcher", "GetSignalMonitoringDispatcher", "GetDRDispatcher", "GetConfigurationWizard",
                "GetPCMACTDispatcher", "GetPCMConfigurationDispatcher", "GetCDSTypeData", "GetLCTDispatcher",
                "GetDispatcherBroker", "GetTypeDataBroker", "GetDispatcher", "GetSCLTypeData", "GetTransactionDispatcher",
                "GetIEDUMDispatcher", "GetIEDUMTypeDataBroker", "GetIEDConfigurationMigration", "PCMCapability",
                "GetSelectedIPCMParameterDispatcherInterfaceVersion", "GetSelectedInterfaceVersion"
            };
            Console.WriteLine("frame " + kernel.PCMFrameVersion + ", node " + node);
            foreach (string getter in getters)
            {
                MethodInfo method = objectType.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.Name.Substring(m.Name.LastIndexOf('.') + 1) == getter);
                object value;
                try
                {
                    value = Call(objectType, getter, method.GetParameters().Length == 0 ? new string[0] : new[] { node });
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine(getter + " failed: " + e.InnerException.Message);
                    continue;
                }
                Describe(getter, value);
            }
            PrintWorkFolders();
        }

        private static void Command_Scl(string[] args)
        {
            foreach (string step in args)
            {
                Console.WriteLine("> " + step);
                if (step == "dispose")
                {
                    objectType.Dispose();
                }
                else if (step.StartsWith("transaction:"))
                {
                    Describe("GetTransactionDispatcher", objectType.GetTransactionDispatcher(Node(step.Substring(12))));
                }
                else if (step.Contains("="))
                {
                    IPCMNavigatorStructureObject nso = Node(step.Substring(0, step.IndexOf('=')));
                    kernel.SetProperty(nso, "ADFilePath", step.Substring(step.IndexOf('=') + 1));
                    Console.WriteLine("ADFilePath of " + nso.Caption + " = " + nso.Dso.GetPropertyValue("ADFilePath"));
                }
                else
                {
                    Describe("GetSCLTypeData", objectType.GetSCLTypeData(Node(step)));
                }
                PrintWorkFolders();
            }
        }

        private static void Command_Resync(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[1]);
            ProjectDataServer pds = (ProjectDataServer)kernel.ProjectDataServer;
            IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)kernel.GetServiceTool("ConfigurationDataServer");
            ((IPCMProjectHooks)objectType).ProjectOpen("localhost", pds.ProjectName, "", HookPhase.DEFAULT);
            pds.RaiseOpenProjectPost();
            Console.WriteLine("project opened");
            if (args.Contains("closed"))
            {
                ((IPCMProjectHooks)objectType).ProjectClose("localhost", pds.ProjectName, "", HookPhase.DEFAULT);
                pds.RaiseCloseProjectPost();
                Console.WriteLine("project closed");
            }
            foreach (string function in args.Skip(2).Where(arg => arg != "closed"))
            {
                cds.GetRootIEDObject(nso).AddFunction(function);
                Console.WriteLine(args[0] + " adds " + function + " to the configuration data of " + nso.Caption);
            }
            Console.WriteLine("before:");
            PrintResyncState(nso, cds);
            ((PCMConfigurationDataServer)cds).RaiseCDSResyncControls(new PCMTool(args[0]), nso.GuidValue);
            Console.WriteLine("after CDSResyncControlsEvent from " + args[0] + ":");
            PrintResyncState(nso, cds);
        }

        /// <summary>The node's children (functions), the functions of its configuration data and its property SCLTypeDataTable.UsedLogicalSignals.</summary>
        private static void PrintResyncState(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds)
        {
            Console.WriteLine("  " + nso.Caption + " [" + nso.PCMObjectType.Name + "]");
            foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
                Console.WriteLine("    " + child.Caption + " [" + child.PCMObjectType.Name + "]"
                    + (child.Dso.HasProperty("FunctionID") ? " FunctionID = " + child.Dso.GetPropertyValue("FunctionID") : ""));
            Console.WriteLine("  configuration data: " + string.Join(", ", cds.GetRootIEDObject(nso).Functions.Select(function => function.Name)));
            if (nso.Dso.HasProperty("UsedLogicalSignals", "SCLTypeDataTable"))
                Console.WriteLine("  SCLTypeDataTable.UsedLogicalSignals = " + nso.Dso.GetPropertyValue("UsedLogicalSignals", "SCLTypeDataTable"));
            else
                Console.WriteLine("  SCLTypeDataTable.UsedLogicalSignals: none");
        }

        /// <summary>Prints what a getter returned: its class and its simple values.</summary>
        private static void Describe(string label, object value)
        {
            if (value == null || value.GetType().IsEnum)
            {
                Console.WriteLine(label + " = " + (value ?? "(null)"));
                return;
            }
            Console.WriteLine(label + " : " + value.GetType().FullName);
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                object item = property.GetValue(value, null);
                if (item is IPCMNavigatorStructureObject)
                    item = ((IPCMNavigatorStructureObject)item).Caption;
                else if (item is XmlDocument)
                    item = AdDocument((XmlDocument)item);
                else if (property.Name == "WorkFolder" && value is SCLTypeData)
                    item = "work folder #" + WorkFolder((string)item) + " (" + item + ")";
                else if (item is IPCMKernel)
                    item = "kernel, frame " + ((IPCMKernel)item).PCMFrameVersion;
                else if (item != null && !(item is string) && !item.GetType().IsPrimitive && !item.GetType().IsEnum)
                    item = item.GetType().Name;
                Console.WriteLine("  " + property.Name + " = " + (item ?? "(null)"));
            }
        }

        private static int WorkFolder(string folder)
        {
            if (!workFolders.Contains(folder))
                workFolders.Add(folder);
            return workFolders.IndexOf(folder) + 1;
        }

        /// <summary>"AD document #n (file)": the same number is the same loaded document.</summary>
        private static string AdDocument(XmlDocument document)
        {
            if (!adDocuments.Contains(document))
                adDocuments.Add(document);
            return "AD document #" + (adDocuments.IndexOf(document) + 1) + " (" + document.BaseURI + ")";
        }

        private static void PrintWorkFolders()
        {
            if (workFolders.Count > 0)
                Console.WriteLine("  work folders: " + string.Join(", ", workFolders.Select(
                    folder => "#" + (workFolders.IndexOf(folder) + 1) + (Directory.Exists(folder) ? " exists" : " removed"))));
        }
    }
}
