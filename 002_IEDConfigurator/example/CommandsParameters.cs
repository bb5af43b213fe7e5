// Example-host commands of the parameter setting tool asking the object type for parameters and menus
// read from the application design (AD), where "call" cannot show them:
//
//   parameters <node>            GetParameters(node) twice; prints the parameters (native name, category,
//                                format, text) and whether the second call gave the same objects (cache)
//   lns <member> <node>          a member with an "out string resourceFileDirectory" (GetParametersForLNs,
//                                GetLanguageMappedParametersForLNs, GetMenusForLNs,
//                                GetLanguageMappedMenusForLNs); prints what it returned and the folder
//   menu <node>                  GetMenu(node) as a tree (caption [name] -> linked parameter), then
//                                GetNsosWithSettingGroups(node) for the node's IED
//   cultures [<IED node>]        GetSupportedCultures() (IPCMLocalization), or GetSupportedCultures(IED):
//                                the languages and terminologies under Language Support, one a line
//   choose <version> <command> [arguments]
//                                runs the command; when the object type asks for the application design
//                                (AppDesignSelection), prints the versions offered and chooses <version>

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.PST;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ExampleHost
{
    public static partial class Program
    {
        private static void Command_Parameters(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            IParameterTypeData[] first = objectType.GetParameters(nso);
            PrintParameterList("GetParameters", first);
            IParameterTypeData[] second = objectType.GetParameters(nso);
            bool same = first != null && second != null && first.Length == second.Length && first.Zip(second, (a, b) => a == b).All(x => x);
            Console.WriteLine("second call: " + (same ? "the same objects (from the cache)" : "read again"));
        }

        private static void Command_Lns(string[] args)
        {
            MethodInfo method = typeof(DRAVEVIO.PCM.ObjectTypes.FI.TigerObject).GetMethod(args[0], new[] { typeof(IPCMNavigatorStructureObject), typeof(string).MakeByRefType() });
            if (method == null)
            {
                Console.Error.WriteLine("No member " + args[0] + "(nso, out string)");
                return;
            }
            object[] values = { Node(args[1]), null };
            object result = method.Invoke(objectType, values);
            if (result is IParameterMenu || method.ReturnType == typeof(IParameterMenu))
                PrintMenuTree(args[0], (IParameterMenu)result);
            else
                PrintParameterList(args[0], (IParameterTypeData[])result);
            Console.WriteLine("resourceFileDirectory = " + values[1]);
        }

        private static void Command_Menu(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            PrintMenuTree("GetMenu", objectType.GetMenu(nso));
            foreach (KeyValuePair<Guid, Dictionary<Guid, bool>> ied in objectType.GetNsosWithSettingGroups(nso))
                foreach (KeyValuePair<Guid, bool> function in ied.Value)
                    Console.WriteLine("has setting groups: " + Caption(ied.Key) + "/" + Caption(function.Key) + " = " + function.Value);
        }

        private static void Command_Cultures(string[] args)
        {
            List<PCMCultureInfo> cultures = args.Length == 0
                ? ((IPCMLocalization_v2)objectType).GetSupportedCultures()
                : objectType.GetSupportedCultures(Node(args[0]));
            Console.WriteLine("GetSupportedCultures: " + cultures.Count + " cultures");
            foreach (PCMCultureInfo culture in cultures)
                Console.WriteLine("  " + culture.CultureInfo.Name + " " + culture.Terminology);
        }

        private static void Command_Choose(string[] args)
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                AppDesignSelection dialog = Application.OpenForms.OfType<AppDesignSelection>().FirstOrDefault();
                if (dialog == null)
                    return;
                timer.Stop();
                ListBox list = dialog.Controls.OfType<ListBox>().First();
                Console.WriteLine("application designs offered: " + string.Join(", ", list.Items.Cast<object>()) + "; choosing " + args[0]);
                list.SelectedItem = args[0];
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            MethodInfo command = typeof(Program).GetMethod("Command_" + args[1], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            if (command == null)
            {
                Console.Error.WriteLine("Unknown command: " + args[1]);
                Environment.Exit(2);
            }
            command.Invoke(null, new object[] { args.Skip(2).ToArray() });
            timer.Stop();
        }

        private static string Caption(Guid guid)
        {
            IPCMNavigatorStructureObject nso = kernel.Navigator.ActiveStructure.GetObject(guid);
            return nso != null ? nso.Caption : guid.ToString();
        }

        private static void PrintParameterList(string label, IParameterTypeData[] parameters)
        {
            if (parameters == null)
            {
                Console.WriteLine(label + " = (null)");
                return;
            }
            Console.WriteLine(label + ": " + parameters.Length + " parameters");
            foreach (IParameterTypeData parameter in parameters)
            {
                ParameterData data = parameter as ParameterData;
                Console.WriteLine("  " + parameter.NativeName + "  " + ((IParameterTypeData_v11)parameter).Category
                    + (data != null ? "  format=\"" + data.Format + "\"  \"" + data.Description + "\"" : ""));
            }
        }

        private static void PrintMenuTree(string label, IParameterMenu menu, string indent = "")
        {
            if (menu == null)
            {
                Console.WriteLine(label + " = (null)");
                return;
            }
            if (indent == "")
                Console.WriteLine(label + ":");
            Console.WriteLine(indent + "  " + menu.Caption + " [" + menu.Name + "]" + (menu.LinkedParameter != null ? " -> " + menu.LinkedParameter : ""));
            foreach (IParameterMenu child in menu.Menus)
                PrintMenuTree(label, child, indent + "  ");
        }
    }
}
