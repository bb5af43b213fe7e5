using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.PST;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using Xunit;

namespace IEDConfigurator.Tests
{
    /// <summary>
    /// Parameter type data and parameter menus read from the application design (AD) the ConPack ships
    /// (Application Designs/3.0: pc00_complete.xml and Language Support/EN/IEC/ad.resources).
    /// </summary>
    public class ParameterTests
    {
        /// <summary>
        /// The last letter of the order code sets how many setting-group copies are expected: C
        /// gives four and D gives six. A null order code leaves the version open.
        /// </summary>
        internal const string CodeC = "HBFHAEAGNCA1BNN1XC", CodeD = "HBFHAEAGNCA1BNN1XD", CodeB = "HBFHAEAGNCA1BNN1XB";
        /// <summary>
        /// An LN keeps its FunctionID in LnTable, and Separator joins several function ids in one
        /// value, e.g. "PHLPTOC_Settings" + Separator + "Ethernet_Settings".
        /// </summary>
        internal const string LnTable = "DRAVEVIOParameterDataPropertyTable", Separator = "|PSTFilterFBRevSeparatorCOM600|";
        private const string EthernetGuid = "7b4c3f0e-2d1a-4e5b-9c8d-1a2b3c4d5e02";

        /// <summary>
        /// The project holds the function, LN and application LN object types, then one plant
        /// structure containing the given IED fragments.
        /// </summary>
        internal static Host NewHost(params string[] ieds)
        {
            return new Host("<objectType name=\"Function\" kind=\"Function\"/><objectType name=\"LN\" kind=\"mftLN\"/>"
                + "<objectType name=\"AppLN\" kind=\"Logical_node_for_APP\"/><structure type=\"PlantStructure\">" + string.Concat(ieds) + "</structure>");
        }

        /// <summary>
        /// With a null orderCode the OrderCode property is left out, so the plug-in asks which
        /// application design to use.
        /// </summary>
        internal static string Ied(string caption, string orderCode, params string[] content)
        {
            return "<object type=\"REF615\" caption=\"" + caption + "\">" + (orderCode != null ? Prop("OrderCode", orderCode) : "") + string.Concat(content) + "</object>";
        }

        /// <summary>
        /// A Function keeps FunctionID as a plain property, and every other type puts it in
        /// LnTable.
        /// </summary>
        internal static string Node(string type, string caption, string functionId)
        {
            return "<object type=\"" + type + "\" caption=\"" + caption + "\">" + Prop("FunctionID", functionId, type == "Function" ? null : LnTable) + "</object>";
        }

        /// <summary>
        /// Values are inserted as they are, so they must not contain quotes or markup.
        /// </summary>
        internal static string Prop(string name, string value, string table = null)
        {
            return "<property name=\"" + name + "\" value=\"" + value + "\"" + (table != null ? " table=\"" + table + "\"" : "") + "/>";
        }

        internal static string[] Names(IParameterTypeData[] parameters)
        {
            return parameters.Select(p => p.NativeName).ToArray();
        }

        /// <summary>
        /// Each level adds one space of indent, and linked items get " -&gt; parameter". For
        /// example, root "F1" with child "A" linked to "x" gives "F1\n A -&gt; x\n".
        /// </summary>
        internal static string Tree(IParameterMenu menu, string indent = "")
        {
            string text = indent + menu.Caption + (menu.LinkedParameter != null ? " -> " + menu.LinkedParameter : "") + "\n";
            return text + string.Concat(menu.Menus.Select(child => Tree(child, indent + " ")));
        }

        /// <summary>
        /// For example, Settings("StrVal", 2) gives LD0.PHLPTOC1.StrVal_SG_1 and
        /// LD0.PHLPTOC1.StrVal_SG_2.
        /// </summary>
        private static string[] Settings(string name, int groups)
        {
            return Enumerable.Range(1, groups).Select(i => "LD0.PHLPTOC1." + name + "_SG_" + i).ToArray();
        }

        [Fact]
        public void GetParametersGivesTheFunctionCategoryWithSettingGroupCopies()
        {
            // "PHLPTOC+Settings" names a function and its category. The bare "PHLPTOC" has no
            // category, so F2 gets null.
            using (Host host = NewHost(Ied("IED1", CodeC, Node("Function", "F1", "PHLPTOC+Settings"), Node("Function", "F2", "PHLPTOC"))))
            {
                IParameterTypeData[] parameters = host.Tiger.GetParameters(host.Node("F1"));
                // Op is Normal and appears once. Each setting-group setting gets four copies for
                // order code C, and all StrVal copies come before the OpDlTmms ones.
                Assert.Equal(new[] { "LD0.PHLPTOC1.Op" }.Concat(Settings("StrVal", 4)).Concat(Settings("OpDlTmms", 4)), Names(parameters));
                Assert.Equal(ParameterFunction.Normal, ((ParameterData)parameters[0]).Category);
                Assert.All(parameters.Skip(1), p => Assert.Equal(ParameterFunction.SettingGroup_Control, ((ParameterData)p).Category));
                Assert.Equal("Start value", ((ParameterData)parameters[1]).Description);
                Assert.Null(host.Tiger.GetParameters(host.Node("F2")));
            }
        }

        [Fact]
        public void ParametersForLNsComeWithoutTextsAndLanguageMappedOnesWithThem()
        {
            string functions = "PHLPTOC_Settings" + Separator + "Ethernet_Settings";
            using (Host host = NewHost(Ied("IED1", CodeC, Node("LN", "LN1", functions), Node("AppLN", "APP1", functions))))
            {
                string folder;
                IParameterTypeData[] plain = host.Tiger.GetParametersForLNs(host.Node("LN1"), out folder);
                // LN parameters are single, without _SG_ suffixes, and their Description holds the
                // resource key rather than the text.
                Assert.Equal(new[] { "LD0.PHLPTOC1.Op", "LD0.PHLPTOC1.StrVal", "LD0.PHLPTOC1.OpDlTmms", "LD0.LLN0.NamPlt.eIp", "LD0.LLN0.NamPlt.eIpSubNet", "LD0.LLN0.NamPlt.eIpFront" }, Names(plain));
                Assert.Equal("StartValue", ((ParameterData)plain[1]).Description);
                Assert.EndsWith(Path.Combine("3.0", "Language Support", "EN", "IEC"), folder);

                // The cache is dropped first, so the mapped call reads the design again instead of
                // starting from what the plain call cached.
                host.Tiger.ReleaseTypedataReferences(host.Node("IED1"));
                IParameterTypeData[] mapped = host.Tiger.GetLanguageMappedParametersForLNs(host.Node("APP1"), out folder);
                Assert.Equal(Names(plain), Names(mapped));
                Assert.Equal("Start value", ((ParameterData)mapped[1]).Description);
                // Index 3 is eIp, which takes the IP address format.
                Assert.Equal("##0.##0.##0.##0", ((ParameterData)mapped[3]).Format);
            }
        }

        [Fact]
        public void GetMenuMergesTheFunctionsMenusUnderItsGroupAndAddsSettingGroups()
        {
            using (Host host = NewHost(Ied("IED1", CodeC, Node("Function", "F1", "PHLPTOC+Settings"))))
            {
                IParameterMenu menu = host.Tiger.GetMenu(host.Node("F1"));
                string groups = string.Concat(Enumerable.Range(1, 4).Select(i => "   Setting group " + i + "\n"
                    + "    Start value -> LD0.PHLPTOC1.StrVal_SG_" + i + "\n    Operate delay time -> LD0.PHLPTOC1.OpDlTmms_SG_" + i + "\n"));
                // The expected tree is function caption, group, category, then Operation followed
                // by the setting-group menus.
                Assert.Equal("F1\n Current protection\n  Settings\n   Operation -> LD0.PHLPTOC1.Op\n" + groups, Tree(menu));

                // The result is keyed by the IED's GUID first, then by each function's GUID.
                Dictionary<System.Guid, bool> functions = host.Tiger.GetNsosWithSettingGroups(host.Node("F1"))[host.Node("IED1").GuidValue];
                Assert.True(functions[host.Node("F1").GuidValue]);
            }
        }

        [Fact]
        public void MenusForLNsOfAnIedHoldItsFunctionsMenusWithTextsWhenLanguageMapped()
        {
            // Here the FunctionID in LnTable sits on the IED itself, so the IED's menus are built
            // from both functions.
            string ied = Ied("IED1", CodeC, Prop("FunctionID", "PHLPTOC_Settings" + Separator + "Ethernet_Settings", LnTable));
            using (Host host = NewHost(ied))
            {
                string folder;
                IParameterMenu plain = host.Tiger.GetMenusForLNs(host.Node("IED1"), out folder);
                IParameterMenu mapped = host.Tiger.GetLanguageMappedMenusForLNs(host.Node("IED1"), out folder);
                // Plain menus show resource keys. Items with no text of their own show the
                // parameter name on both sides of the arrow.
                Assert.Equal("IED1\n CurrentProtection\n  PHLPTOC\n   Settings\n    Operation -> LD0.PHLPTOC1.Op\n"
                    + "    StartValue -> LD0.PHLPTOC1.StrVal\n    OperateDelayTime -> LD0.PHLPTOC1.OpDlTmms\n   Communication\n    RearPort\n"
                    + "     LD0.LLN0.NamPlt.eIp -> LD0.LLN0.NamPlt.eIp\n     LD0.LLN0.NamPlt.eIpSubNet -> LD0.LLN0.NamPlt.eIpSubNet\n"
                    + "    FrontPort\n     LD0.LLN0.NamPlt.eIpFront -> LD0.LLN0.NamPlt.eIpFront\n", Tree(plain));
                // The mapped tree must differ only by translated captions. The eIp items keep
                // their parameter names.
                Assert.Equal(Tree(plain).Replace("CurrentProtection", "Current protection").Replace("PHLPTOC\n", "Three-phase non-directional overcurrent protection, low stage\n")
                    .Replace("StartValue", "Start value").Replace("OperateDelayTime", "Operate delay time").Replace("RearPort", "Rear port").Replace("FrontPort", "Front port"), Tree(mapped));
            }
        }

        [Fact]
        public void WithoutVersionInTheOrderCodeTheChosenApplicationDesignIsRead()
        {
            using (Host host = NewHost(Ied("IED1", null, Node("LN", "LN1", "PHLPTOC_Settings"))))
            {
                List<string> offered = new List<string>();
                // The timer is started before the call because the selection dialog is modal and
                // blocks this thread. Its ticks still arrive through the dialog's message loop.
                Timer timer = AnswerAppDesignSelection("3.0", offered);
                string folder;
                IParameterTypeData[] parameters = host.Tiger.GetParametersForLNs(host.Node("LN1"), out folder);
                timer.Dispose();
                Assert.Equal(new[] { "3.0" }, offered);
                Assert.Equal(3, parameters.Length);
                Assert.EndsWith(Path.Combine("3.0", "Language Support", "EN", "IEC"), folder);
            }
        }

        /// <summary>Answers the application design dialog when it shows: notes the versions offered, chooses one.</summary>
        private static Timer AnswerAppDesignSelection(string version, List<string> offered)
        {
            // The timer polls every 50 ms until the dialog shows.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                AppDesignSelection dialog = Application.OpenForms.OfType<AppDesignSelection>().FirstOrDefault();
                if (dialog == null)
                    return;
                // The timer is stopped before answering, so a later tick cannot answer the same
                // dialog twice.
                timer.Stop();
                ListBox list = dialog.Controls.OfType<ListBox>().Single();
                offered.AddRange(list.Items.Cast<string>());
                // The version must be one of the listed items.
                list.SelectedItem = version;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void MissingOrBrokenFilesGiveNullAndTheirMessage()
        {
            // The shipped Application Designs folder lies two levels above the assembly holding
            // ParameterData.
            string designs = Path.Combine(Path.GetDirectoryName(typeof(ParameterData).Assembly.Location), "..", "..", "Application Designs");
            string broken = Path.Combine(Path.GetTempPath(), "broken-ad-" + System.Guid.NewGuid().ToString("N") + ".xml");
            // The Object element is never closed, so the file cannot be parsed.
            File.WriteAllText(broken, "<AD xmlns:commonSA=\"commonSA.dravevio.com\"><commonSA:Object type=\"FUNCTION\"></AD>");
            string function = Node("Function", "F", "PHLPTOC+Settings");
            string missing = Prop("ADFilePath", Path.Combine(designs, "3.0", "missing.xml"));
            // Each IED gets its own function caption so host.Node finds exactly one node.
            using (Host host = NewHost(Ied("NoAD", CodeB, missing, function.Replace("\"F\"", "\"F1\"")),
                Ied("NoAD2", CodeC, missing, function.Replace("\"F\"", "\"F2\"")),
                Ied("Broken", CodeC, Prop("ADFilePath", broken), function.Replace("\"F\"", "\"F3\""))))
            {
                Assert.Null(host.Tiger.GetParameters(host.Node("F1")));
                Assert.Null(host.Tiger.GetMenu(host.Node("F2")));
                // One message per IED with a missing file, for both the B-coded and the C-coded
                // one.
                Assert.Equal(2, host.Log.Split('\n').Count(line => line.Contains("The application design file or its language resources were not found.")));
                Assert.Null(host.Tiger.GetParameters(host.Node("F3")));
                Assert.Null(host.Tiger.GetMenu(host.Node("F3")));
                // Both calls on F3 log the parse failure, so a broken file is reported again on
                // every read.
                Assert.Equal(2, host.Log.Split('\n').Count(line => line.Contains("Invalid XML file: ")));
            }
            File.Delete(broken);
        }

        [Fact]
        public void OrderCodeLetterDOrLaterGivesSixSettingGroups()
        {
            using (Host host = NewHost(Ied("IED1", CodeD, Node("Function", "F1", "PHLPTOC+Settings"))))
            {
                Assert.Equal(new[] { "LD0.PHLPTOC1.Op" }.Concat(Settings("StrVal", 6)).Concat(Settings("OpDlTmms", 6)), Names(host.Tiger.GetParameters(host.Node("F1"))));
                // Menus[0].Menus[0] is group, then category. Its children are Operation followed
                // by six setting groups.
                Assert.Equal(new[] { "Operation" }.Concat(Enumerable.Range(1, 6).Select(i => "Setting group " + i)),
                    host.Tiger.GetMenu(host.Node("F1")).Menus[0].Menus[0].Menus.Select(m => m.Caption));
            }
        }

        [Fact]
        public void FunctionGuidsNameTheFunctionAndTheBinaryIOGuidsKeepOneSide()
        {
            // The OUT and IN GUIDs differ only in their last digit, and each selects one side of
            // the binary I/O function.
            using (Host host = NewHost(Ied("IED1", CodeC, Node("Function", "ETH", EthernetGuid),
                Node("Function", "OUT", "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77b"), Node("Function", "IN", "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a"))))
            {
                // the binary I/O function's output GUID keeps its outputs (read first: the IED's cache holds what was read)
                Assert.Equal(new[] { "LD0.SPCGGIO1.SPCSO1.PlsTm" }, Names(host.Tiger.GetParameters(host.Node("OUT"))));
                IParameterTypeData[] ethernet = host.Tiger.GetParameters(host.Node("ETH"));
                Assert.Equal(new[] { "LD0.LLN0.NamPlt.eIp", "LD0.LLN0.NamPlt.eIpSubNet", "LD0.LLN0.NamPlt.eIpFront" }, Names(ethernet));
                Assert.All(ethernet, p => Assert.Equal("##0.##0.##0.##0", ((ParameterData)p).Format));
                Assert.Equal("ETH\n Communication\n  Ethernet\n   Rear port\n    IP address -> LD0.LLN0.NamPlt.eIp\n    Subnet mask -> LD0.LLN0.NamPlt.eIpSubNet\n"
                    + "   Front port\n    Front port IP address -> LD0.LLN0.NamPlt.eIpFront\n", Tree(host.Tiger.GetMenu(host.Node("ETH"))));
                Assert.Equal("OUT\n Inputs and outputs\n  Binary I/O\n   Binary outputs\n    Output pulse length -> LD0.SPCGGIO1.SPCSO1.PlsTm\n", Tree(host.Tiger.GetMenu(host.Node("OUT"))));
                // The caption repeats once for each input.
                Assert.Equal("IN\n Inputs and outputs\n  Binary I/O\n   Binary inputs\n    Input filtering time -> LD0.BIGGIO1.Ind1.FltTm\n"
                    + "    Input filtering time -> LD0.BIGGIO1.Ind2.FltTm\n", Tree(host.Tiger.GetMenu(host.Node("IN"))));
            }
        }

        [Fact]
        public void TheIedsParameterCacheIsUsedRefilledAndReleased()
        {
            using (Host host = NewHost(Ied("IED1", CodeC, Node("Function", "F1", "PHLPTOC+Settings"), Node("LN", "LN1", "Ethernet_Settings"))))
            {
                IParameterTypeData[] first = host.Tiger.GetParameters(host.Node("F1"));
                // The same call on the same node returns the cached instances.
                Assert.Same(first[0], host.Tiger.GetParameters(host.Node("F1"))[0]);

                string folder;
                host.Tiger.GetParametersForLNs(host.Node("LN1"), out folder); // another key: the IED's cache is refilled
                IParameterTypeData[] refilled = host.Tiger.GetParameters(host.Node("F1"));
                Assert.NotSame(first[0], refilled[0]);
                Assert.Equal(Names(first), Names(refilled));

                // Releasing on a function node also drops the cache of its IED.
                host.Tiger.ReleaseTypedataReferences(host.Node("F1"));
                Assert.NotSame(refilled[0], host.Tiger.GetParameters(host.Node("F1"))[0]);
            }
        }

        [Fact]
        public void AFunctionGuidGivesTheNodeNameAndTheCategoryWithoutTheInstanceNumber()
        {
            string ad = Path.Combine(Path.GetTempPath(), "guid-ad-" + System.Guid.NewGuid().ToString("N") + ".xml");
            // The name ends in an instance number, "_2", and the node name contains spaces and
            // parentheses.
            File.WriteAllText(ad, "<AD xmlns:commonSA=\"commonSA.dravevio.com\"><commonSA:Object type=\"FUNCTION\" guid=\"" + EthernetGuid + "\">"
                + "<commonSA:Name>Ethernet_Settings_2</commonSA:Name><commonSA:Node id=\"E\" name=\"Ethernet (rear)\"/></commonSA:Object></AD>");
            using (Host host = NewHost(Ied("IED1", CodeC, Prop("ADFilePath", ad))))
                Assert.Equal("Ethernetrear+Settings", ConPackUtilities.GetTypeNameWithGuid(new System.Guid(EthernetGuid), host.Node("IED1"), true, ""));
            File.Delete(ad);
        }

        [Fact]
        public void DuplicateMenusAreMergedAtEveryDepth()
        {
            string ad = Path.Combine(Path.GetTempPath(), "menus-ad-" + System.Guid.NewGuid().ToString("N") + ".xml");
            // There are two "B" menus inside the first "S", and two top-level "S" menus. The
            // FUNCTIONGROUP with the same Name gives the group node G.
            File.WriteAllText(ad, "<AD xmlns:commonSA=\"commonSA.dravevio.com\"><commonSA:Object type=\"FUNCTION\"><commonSA:Name>F_Settings</commonSA:Name>"
                + "<commonSA:Node id=\"F\" name=\"F\"><commonSA:Parameters><commonSA:Parameter name=\"a\" dataCategory=\"Normal\"/></commonSA:Parameters></commonSA:Node>"
                + "<commonSA:Menu id=\"S\" name=\"S\"><commonSA:Menu id=\"B\" name=\"B\"><commonSA:ParameterRef name=\"a\"/></commonSA:Menu>"
                + "<commonSA:Menu id=\"B\" name=\"B\"><commonSA:ParameterRef name=\"b\"/></commonSA:Menu></commonSA:Menu>"
                + "<commonSA:Menu id=\"S\" name=\"S\"><commonSA:ParameterRef name=\"c\"/></commonSA:Menu></commonSA:Object>"
                + "<commonSA:Object type=\"FUNCTIONGROUP\"><commonSA:Name>F_Settings</commonSA:Name><commonSA:Node id=\"G\" name=\"G\"/></commonSA:Object></AD>");
            using (Host host = NewHost(Ied("IED1", CodeC, Prop("ADFilePath", ad), Node("Function", "F1", "F+Settings"))))
                Assert.Equal("F1\n G\n  S\n   B\n    a -> a\n    b -> b\n   c -> c\n", Tree(host.Tiger.GetMenu(host.Node("F1"))));
            File.Delete(ad);
        }
    }
}
