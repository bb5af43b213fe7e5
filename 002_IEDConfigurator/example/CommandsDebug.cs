// Example-host command for the debug-mode verbs (project file with <kernel debugMode="true"/>), whose work
// lands in the configuration data server (CDS) of the host process, so several verbs run in one process:
//
//   clicks <node> <verb caption> [<verb caption> ...]
//       clicks the verbs on the node one after the other (the windows they open are answered from
//       EXAMPLEHOST_ANSWERS, see CommandsVerbs.cs), then prints the structures holding the node, the node
//       and the CDS data of its IED:
//       functions (with their ACT sheet and position), hardware modules and the LHMI display configuration
//   e.g. EXAMPLEHOST_ANSWERS="OK;OK;Open:/tmp/layout.xml" ExampleHost p.xml clicks IED1 "Populate CDS" "Load ACT layout.."
//
// DescribeWindow prints what a window shows beyond its labels and message (the answering prints those):
// the text of its text boxes (the typedata report), its pictures, and for a file dialog its title, folder
// and proposed file.

using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace ExampleHost
{
    public static partial class Program
    {
        private static void Command_Clicks(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            foreach (string caption in args.Skip(1))
            {
                PCMVerb verb = ((IPCMObjectType)objectType).GetVerbs(nso).FirstOrDefault(v => v.Caption == caption);
                if (verb == null)
                {
                    Console.Error.WriteLine("No verb \"" + caption + "\" on " + args[0]);
                    return;
                }
                Console.WriteLine("verb " + caption);
                verb.PerformClick(nso);
                RunWindows();
            }
            foreach (IPCMNavigatorStructure structure in kernel.Navigator.GetStructures().Where(s => s.GetObject(nso.Dso) != null))
                PrintTree(structure.GetRoot());
            PrintNode(nso);

            IIED ied = ((IPCMConfigurationDataServer)kernel.GetServiceTool("ConfigurationDataServer")).GetRootIEDObject(nso);
            Console.WriteLine("CDS of " + nso.Caption);
            foreach (IFunction function in ied.Functions)
                Console.WriteLine("  function " + function.Name + (function.Sheet == null ? "" : " on sheet " + function.Sheet + " at " + function.Position.X + "," + function.Position.Y));
            foreach (IHardwareModule module in ied.HardwareModules)
                Console.WriteLine("  hardware module " + module.Name + " : " + module.TypeName);
            Console.WriteLine("  LHMI display: " + (ied.LHMIDisplay.Configuration ?? "(none)"));
        }

        /// <summary>Prints a window's text boxes and pictures, or a file dialog's title, folder and proposed file.</summary>
        private static void DescribeWindow(Form window)
        {
            FieldInfo owner = window.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
            FileDialog dialog = owner == null ? null : owner.GetValue(window) as FileDialog;
            if (dialog != null)
            {
                Console.WriteLine("  " + dialog.GetType().Name + " \"" + dialog.Title + "\" in " + dialog.InitialDirectory
                    + ", proposed file: " + (dialog.FileName == "" ? "(none)" : dialog.FileName));
                return;
            }
            foreach (TextBoxBase box in Controls(window).OfType<TextBoxBase>().Where(b => b.Text != ""))
                Console.WriteLine("  text:\n    " + box.Text.TrimEnd('\n').Replace("\n", "\n    "));
            foreach (PictureBox picture in Controls(window).OfType<PictureBox>())
                Console.WriteLine("  picture: " + (picture.Image == null ? "(none)" : picture.Image.Width + "x" + picture.Image.Height));
        }
    }
}
