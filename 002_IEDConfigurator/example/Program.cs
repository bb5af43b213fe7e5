// The example host: a console program that plays the PCM framework's part and no more. It loads a project
// file (see stubs/Host/Project.cs for its format), creates the REF615 object type (TigerObject), registers
// it and calls IPCMObjectType.Initialize(kernel) as the framework does, then runs ONE command against a
// node named by its caption and prints what the plug-in returned.
//
// Usage: ExampleHost <project.xml> <command> [arguments]
//   call <member> [arguments]  calls a member of the object type (also an explicit interface member) by
//                              name; an argument is given to a parameter of the member as: a node caption
//                              (IPCMNavigatorStructureObject), its data object (IDataStructureObject), a
//                              culture name (CultureInfo), an enum value name, a number, true/false or text
//   set <node> <property> <value> [table]   sets a property through the host (PropertyChange hook runs)
//   create <parent node> <object type>      creates an object (ObjectCreate hooks run)
//   open | close                            opens / closes the project (ProjectOpen hooks and events)
//   verbs <node> | click <node> <verb caption> | docs <node>
//   click <node> <document caption>         opens a document as the framework does: "program?arguments"
//                                           starts the program with the arguments, a plain file is opened
//   import <node> [<file>]                  imports an SCL file as the configuration wizard does
//   properties, attributes, session, typedata   CommandsIdentity.cs (object type, properties, project life)
//   parameters, lns, menu, cultures, choose     CommandsParameters.cs (AD parameters, menus, texts)
//   clicks                                      CommandsDebug.cs (several debug verbs in one run)
//   brokers, scl, resync                        CommandsBrokers.cs (dispatchers, SCL type data, CDS resync)
// Every command prints the properties of the nodes it touched afterwards ("node <caption>").
// The windows the plug-in opens can be answered by the run itself: EXAMPLEHOST_ANSWERS, see CommandsVerbs.cs.

using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;
using DRAVEVIO.PCM.PCMInterfaces.Tools;

namespace ExampleHost
{
    public static partial class Program
    {
        private static PCMKernel kernel;
        private static TigerObject objectType;

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: ExampleHost <project.xml> <command> [arguments]");
                return 2;
            }
            kernel = PCMProject.Load(args[0]);
            objectType = new TigerObject();
            kernel.RegisterObjectType(((IPCMObjectType)objectType).Name, objectType);
            ((IPCMObjectType)objectType).Initialize(kernel);

            MethodInfo command = typeof(Program).GetMethod("Command_" + args[1], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            if (command == null)
            {
                Console.Error.WriteLine("Unknown command: " + args[1]);
                return 2;
            }
            AnswerDialogs(); // EXAMPLEHOST_ANSWERS, see CommandsVerbs.cs
            command.Invoke(null, new object[] { args.Skip(2).ToArray() });
            return 0;
        }

        private static void Command_Call(string[] args)
        {
            Print(args[0], Call(objectType, args[0], args.Skip(1).ToArray()));
        }

        private static void Command_Set(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            if (args.Length > 3)
                kernel.SetProperty(nso, args[1], args[3], args[2]);
            else
                kernel.SetProperty(nso, args[1], args[2]);
            PrintNode(nso);
        }

        private static void Command_Create(string[] args)
        {
            IPCMNavigatorStructureObject parent = Node(args[0]);
            IPCMNavigatorStructureObject nso = kernel.Navigator.GetStructure(parent.StructureType).CreateObject(parent, args[1]);
            PrintNode(nso);
            RunWindows(); // until the wizard, when one was started, is closed
            PrintTree(kernel.Navigator.GetStructure(parent.StructureType).GetRoot());
        }

        private static void Command_Open(string[] args)
        {
            ((IPCMProjectHooks)objectType).ProjectOpen("localhost", ((ProjectDataServer)kernel.ProjectDataServer).ProjectName, "", HookPhase.DEFAULT);
            ((ProjectDataServer)kernel.ProjectDataServer).RaiseOpenProjectPost();
            foreach (IPCMNavigatorStructure structure in kernel.Navigator.GetStructures())
                PrintTree(structure.GetRoot());
        }

        private static void Command_Close(string[] args)
        {
            ((IPCMProjectHooks)objectType).ProjectClose("localhost", ((ProjectDataServer)kernel.ProjectDataServer).ProjectName, "", HookPhase.DEFAULT);
            ((ProjectDataServer)kernel.ProjectDataServer).RaiseCloseProjectPost();
            Console.WriteLine("project closed");
        }

        private static void Command_Verbs(string[] args)
        {
            Print("verbs", ((IPCMObjectType)objectType).GetVerbs(Node(args[0])));
        }

        private static void Command_Click(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            PCMVerb verb = ((IPCMObjectType)objectType).GetVerbs(nso).FirstOrDefault(v => v.Caption == args[1]);
            PCMDocumentVerb document = verb != null ? null : ((IPCMDocumentViewer)objectType).GetDocumentVerbs(nso).FirstOrDefault(d => d.Caption == args[1]);
            if (document != null)
            {
                int question = document.Path.IndexOf('?');
                ProcessStartInfo start = question < 0 ? new ProcessStartInfo(document.Path)
                    : new ProcessStartInfo(document.Path.Substring(0, question), document.Path.Substring(question + 1));
                try
                {
                    Console.WriteLine("started " + start.FileName + " " + start.Arguments + " (process " + Process.Start(start).Id + ")"); // Mono runs a .NET .exe itself
                }
                catch (Win32Exception e) // no program for the file on this desktop
                {
                    Console.Error.WriteLine("Could not open " + start.FileName + ": " + e.Message);
                }
                return;
            }
            if (verb == null)
            {
                Console.Error.WriteLine("No verb \"" + args[1] + "\" on " + args[0]);
                return;
            }
            verb.PerformClick(nso);
            RunWindows();
            PrintNode(nso);
        }

        private static void Command_Docs(string[] args)
        {
            Print("documents", ((IPCMDocumentViewer)objectType).GetDocumentVerbs(Node(args[0])));
        }

        /// <summary>Finds a node by its caption, in the active structure first.</summary>
        private static IPCMNavigatorStructureObject Node(string caption)
        {
            foreach (IPCMNavigatorStructure structure in new[] { kernel.Navigator.ActiveStructure }.Concat(kernel.Navigator.GetStructures()))
            {
                IPCMNavigatorStructureObject nso = Find(structure.GetRoot(), caption);
                if (nso != null)
                    return nso;
            }
            throw new ArgumentException("No node with the caption " + caption);
        }

        private static IPCMNavigatorStructureObject Find(IPCMNavigatorStructureObject nso, string caption)
        {
            if (nso.Caption == caption)
                return nso;
            return nso.GetAllNodesOnObject().Select(child => Find(child, caption)).FirstOrDefault(found => found != null);
        }

        /// <summary>Calls a method or property of target by name; the arguments are converted to its parameters.</summary>
        private static object Call(object target, string member, string[] args)
        {
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                string name = method.Name.Substring(method.Name.LastIndexOf('.') + 1);
                if (name.StartsWith("get_"))
                    name = name.Substring(4);
                ParameterInfo[] parameters = method.GetParameters();
                if (name != member || parameters.Length != args.Length)
                    continue;
                object[] values = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                    values[i] = Convert(args[i], parameters[i].ParameterType);
                return method.Invoke(target, values);
            }
            throw new ArgumentException("No member " + member + " with " + args.Length + " arguments");
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(IPCMNavigatorStructureObject))
                return Node(text);
            if (type == typeof(IDataStructureObject))
                return Node(text).Dso;
            if (type == typeof(CultureInfo))
                return new CultureInfo(text);
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(string) || type == typeof(object))
                return text;
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static void PrintNode(IPCMNavigatorStructureObject nso)
        {
            Console.WriteLine("node " + nso.Caption + " (" + nso.StructureType + ")");
            foreach (PropertySpec spec in ((PropertyBag)nso.Dso.GetPropertyTable()).Properties)
                Console.WriteLine("  " + spec.Name + " = " + nso.Dso.GetPropertyValue(spec.Name));
        }

        private static void PrintTree(IPCMNavigatorStructureObject nso, string indent = "")
        {
            Console.WriteLine(indent + nso.Caption + " [" + nso.PCMObjectType.Name + "]");
            foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
                PrintTree(child, indent + "  ");
        }

        /// <summary>Prints a value: collections item by item, other objects with their simple properties.</summary>
        private static void Print(string label, object value, string indent = "", int depth = 0)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Version || value is Guid || value is CultureInfo)
            {
                Console.WriteLine(indent + label + " = " + (value ?? "(null)"));
                return;
            }
            if (value is PropertyDescriptor)
            {
                PropertyDescriptor descriptor = (PropertyDescriptor)value;
                Console.WriteLine(indent + label + " = " + descriptor.Name + " [" + descriptor.Category + "] " + descriptor.DisplayName + (descriptor.IsBrowsable ? "" : " (hidden)"));
                return;
            }
            Console.WriteLine(indent + label + " : " + value.GetType().Name + (value is IEnumerable ? "" : " " + value));
            if (depth > 4)
                return;
            if (value is IEnumerable)
            {
                int i = 0;
                foreach (object item in (IEnumerable)value)
                    Print("[" + i++ + "]", item, indent + "  ", depth + 1);
                return;
            }
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.GetIndexParameters().Length == 0 && property.Name != "Parent" && property.Name != "Kernel")
                    Print(property.Name, property.GetValue(value, null), indent + "  ", depth + 1);
            }
        }
    }
}
