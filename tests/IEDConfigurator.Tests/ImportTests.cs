/*
 * Tests importing an SCL file onto IED nodes through the plug-in's wizard import. Each test builds
 * a fresh Host with NewHost and writes an SCL file into the host's folder with WriteScl.
 * Dialogs.Run drives the message boxes and file dialogs the import opens. The tests then check the
 * texts shown, the logical-device nodes created below the IED, its properties and the file left on
 * disk. NewHost and WriteScl are internal so the verb tests can reuse the same kernel and file.
 */
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;
using Xunit;

namespace IEDConfigurator.Tests
{
    /// <summary>The SCL import of the configuration wizard (ImportConfigurationFromWizard, Import.ImportPreConfiguration).</summary>
    public class ImportTests
    {
        private const string Ied = "<object type=\"REF615\" caption=\"{0}\"><property name=\"IP\" value=\"10.1.1.1\"/></object>";

        /// <summary>AccessDevice: IED1 below a channel with protocol IEC61850, NoProtocol right below the bus; Component: IEDC.</summary>
        internal static Host NewHost(string kernel = "")
        {
            // The kernel argument is passed through unchanged to Host; the verb tests use it to
            // add showWizards. The REF615 type carries a RevisionTiger default, and only IED1 sits
            // below a channel that has a ProtocolName.
            return new Host("<objectType name=\"REF615\" kind=\"IED\"><property name=\"RevisionTiger\" default=\"VERSION_20\"/></objectType>"
                + "<objectType name=\"Bus\" kind=\"IedBus\"/><objectType name=\"Channel\" kind=\"CONTAINER\"/>"
                + "<structure type=\"AccessDevice\"><object type=\"Bus\" caption=\"Bus1\"><object type=\"Channel\" caption=\"Channel1\">"
                + "<property name=\"ProtocolName\" value=\"IEC61850\"/>" + string.Format(Ied, "IED1") + "</object>" + string.Format(Ied, "NoProtocol")
                + "</object></structure><structure type=\"Component\">" + string.Format(Ied, "IEDC") + "</structure>", kernel);
        }

        /// <summary>An SCL file with a subnetwork and an IED of that type with the logical devices LD0 and CTRL.</summary>
        internal static string WriteScl(Host host, string name, string iedType, string iedName = "name=\"AA1\"")
        {
            // The path is later either handed straight to the import or typed into its open dialog
            // as an "Open:" answer.
            string file = Path.Combine(host.Folder, name);
            // iedName is the whole attribute text, so passing "" leaves the IED element with no
            // name at all, which is the case AFileWithoutIedNameIsRefused needs.
            File.WriteAllText(file, "<SCL xmlns=\"http://www.iec.ch/61850/2003/SCL\"><Communication><SubNetwork name=\"W1\"><ConnectedAP iedName=\"AA1\" apName=\"AP1\">"
                + "<Address><P type=\"IP\">10.0.0.5</P></Address></ConnectedAP></SubNetwork></Communication><IED " + iedName + " type=\"" + iedType + "\">"
                + "<AccessPoint name=\"AP1\"><Server><LDevice inst=\"LD0\"/><LDevice inst=\"CTRL\"/></Server></AccessPoint></IED></SCL>");
            return file;
        }

        private static string Children(IPCMNavigatorStructureObject nso)
        {
            // Captions of the nodes below the object, joined by commas in their order; an object
            // without children gives "".
            return string.Join(",", nso.GetAllNodesOnObject().Select(n => n.Caption));
        }

        [Theory]
        [InlineData("IED1")]
        [InlineData("IEDC")]
        public void ImportReadsTheFileWithoutSubnetworksIntoAnAccessDeviceOrComponentNodeAndKeepsTheIp(string node)
        {
            using (Host host = NewHost())
            {
                string file = WriteScl(host, "ied.cid", "VER_A1");
                IPCMNavigatorStructureObject nso = host.Node(node);
                ((PCMNavigator)host.Kernel.Navigator).ActiveStructure = host.Kernel.Navigator.GetStructure(nso.StructureType);
                // With the file given and the node either linked to a protocol channel or in
                // Component, no window may open at all.
                Assert.Empty(Dialogs.Run(() => host.Tiger.ImportConfigurationFromWizard(nso, file)).Shown);
                Assert.Equal("LD0,CTRL", Children(nso));
                Assert.Equal("VER_A1", nso.Dso.GetPropertyValue("SCLIedType"));
                Assert.Equal("10.1.1.1", nso.Dso.GetPropertyValue("IP"));
                // The import rewrites the file on disk, and the rewritten file no longer contains
                // the subnetwork.
                Assert.DoesNotContain("SubNetwork", File.ReadAllText(file));
            }
        }

        [Theory]
        [InlineData("No", "")]
        [InlineData("Yes", "LD0,CTRL")]
        public void WithoutProtocolTheUserIsAskedBeforeChoosingTheFile(string answer, string children)
        {
            using (Host host = NewHost())
            {
                string file = WriteScl(host, "ied.cid", "VER_A1");
                // The first answer goes to the protocol question and "Open:" + file to the file
                // dialog that follows it; with "No" that second answer is never used.
                Dialogs dialogs = Dialogs.Run(() => host.Tiger.ImportConfigurationFromWizard(host.Node("NoProtocol"), file), answer, "Open:" + file);
                Assert.Equal("NoProtocol - Import: The IED is not linked to a communication object.\n\nDo you want to continue?", dialogs.Shown[0]);
                // "No" ends the import after the question, so one window is shown; "Yes" shows the
                // question and then the open dialog.
                Assert.Equal(answer == "Yes" ? 2 : 1, dialogs.Shown.Count);
                Assert.Equal(children, Children(host.Node("NoProtocol")));
            }
        }

        [Theory]
        [InlineData("IED1", "ied.txt")]
        [InlineData("NoProtocol", "ied.xml")]
        public void AFileOfAnotherKindIsRefused(string node, string name)
        {
            using (Host host = NewHost())
            {
                string file = WriteScl(host, name, "VER_A1");
                // Passing null as the file makes the import show the open dialog. NoProtocol first
                // needs "Yes" to the protocol question, and the final "OK" closes the error
                // message.
                string[] answers = node == "IED1" ? new[] { "Open:" + file, "OK" } : new[] { "Yes", "Open:" + file, "OK" };
                Dialogs dialogs = Dialogs.Run(() => host.Tiger.ImportConfigurationFromWizard(host.Node(node), null), answers);
                Assert.Equal("Import: The selected file is not valid.\n\n" + file, dialogs.Shown.Last());
                Assert.Equal("", Children(host.Node(node)));
            }
        }

        [Fact]
        public void AFileWithoutIedNameIsRefused()
        {
            using (Host host = NewHost())
            {
                // An empty iedName argument writes an IED element without a name attribute.
                string file = WriteScl(host, "ied.cid", "VER_A1", "");
                Dialogs dialogs = Dialogs.Run(() => host.Tiger.ImportConfigurationFromWizard(host.Node("IED1"), file), "OK");
                Assert.Equal("Import: The operation was canceled.\n\nThe file does not name an IED.", dialogs.Shown.Single());
                // A refused file is left as written, still holding its SubNetwork.
                Assert.Contains("SubNetwork", File.ReadAllText(file));
            }
        }

        [Fact]
        public void AnIedTypeThatIsNoTigerTypeIsLogged()
        {
            using (Host host = NewHost())
            {
                // REF630 is not accepted as a Tiger type, yet the import only logs a warning and
                // still creates both logical devices.
                host.Tiger.ImportConfigurationFromWizard(host.Node("IED1"), WriteScl(host, "ied.cid", "REF630"));
                Assert.Contains("PCMToolException [Warning]: The IED type of the SCL file is not valid: REF630", host.Log);
                Assert.Equal("LD0,CTRL", Children(host.Node("IED1")));
            }
        }
    }
}
