/*
 * Runs the debug-mode verbs on IED1 and checks what they leave behind. Click starts a verb and, on
 * a timer, answers each window it opens in turn, recording what the window showed. Designs points
 * at the application designs folder that the device files and ACT layouts come from, and that Add
 * Type Data writes copies into, removed again in a finally block. Results are read from the IED's
 * configuration data and its stored file under data/CDS, the IED's properties, host.Log, and files
 * written to temp folders or a local FTP server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using Xunit;
using CPU = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities;

namespace IEDConfigurator.Tests
{
    /// <summary>The debug-mode verbs: Populate CDS, Get CDS typedata, Add Type Data, GDE read/write, ACT layout load/save.</summary>
    public class DebugVerbTests
    {
        private const string CodeA = "HBFAEAEANBA1BNN1XC";
        /// <summary>
        /// Two folders above the ConPackUtilities assembly. The tests read its "3.0" subfolder.
        /// </summary>
        private static readonly string Designs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(CPU).Assembly.Location), "..", "..", "Application Designs"));

        /// <summary>
        /// IED1 sits under Feeder1. p7n is inserted unchanged into the P7n structure, and ip is
        /// stored as the IED's IP property, here with a port.
        /// </summary>
        private static Host NewHost(string orderCode = CodeA, string p7n = "", string ip = "")
        {
            return new Host("<objectType name=\"Feeder\" kind=\"Device\"/><objectType name=\"PCM Computer Node\" kind=\"CONTAINER\"/>"
                + "<objectType name=\"IEC61850 OPC Server\" kind=\"CONTAINER\"/><objectType name=\"IEC61850 Subnetwork\" kind=\"IEC61850Subnetwork\"/>"
                + "<structure type=\"PlantStructure\"><object type=\"Feeder\" caption=\"Feeder1\"><object type=\"REF615\" caption=\"IED1\">"
                + "<property name=\"OrderCode\" value=\"" + orderCode + "\"/><property name=\"ProductTypeCode\"/><property name=\"IP\" value=\"" + ip + "\"/>"
                + "</object></object></structure><structure type=\"P7nStructure\">" + p7n + "</structure>", "debugMode=\"true\"");
        }

        /// <summary>
        /// Looks up IED1's root object in the configuration data server on each call.
        /// </summary>
        private static IIED Cds(Host host)
        {
            return ((IPCMConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer")).GetRootIEDObject(host.Node("IED1"));
        }

        [Theory]
        [InlineData(CodeA, "Success :)")]
        [InlineData("HBFAEAEANBA1BNN1XZ", "Failure :(")] // no version: no device type data for the hardware modules
        public void PopulateCdsPutsTheLogicalDevicesIntoTheCds(string orderCode, string result)
        {
            using (Host host = NewHost(orderCode))
            {
                // Two windows are answered with OK: a confirmation, then the result.
                List<string> seen = Click(host, "Populate CDS", "OK", "OK");
                // The result window has an empty caption, so it is recorded as ": " plus its
                // message.
                Assert.Equal(new[] { "Create HW modules: Clicking OK will create HW modules to CDS.\nOnly for development purposes.", ": " + result }, seen);
                // Both order codes give 18 functions. Only the first is checked for hardware
                // modules.
                Assert.Equal(18, Cds(host).Functions.Length);
                if (orderCode != CodeA)
                    return;
                Assert.Equal(new[] { "LD0.XGGIO120=AIM0006", "LD0.XGGIO100=PSM0003", "LD0.XGGIO110=BIO0005", "LD0.XGGIO130=BIO0007" },
                    Cds(host).HardwareModules.Select(m => m.Name + "=" + m.TypeName));
                // The configuration data is also stored as data/CDS/<IED guid>.xml under the host
                // folder.
                XElement stored = XElement.Load(Path.Combine(host.Folder, "data", "CDS", host.Node("IED1").GuidValue + ".xml"));
                Assert.Equal(18, stored.Elements("Function").Count());
            }
        }

        [Fact]
        public void GetCdsTypedataShowsTheTypeDataAndLogsTheTimes()
        {
            using (Host host = NewHost())
            {
                // A question is answered with Yes and the report window with Close. Element [1] is
                // the report, its text boxes joined into one string.
                string report = Click(host, "Get CDS typedata", "Yes", "Close")[1];
                foreach (string part in new[] { "Name: H4U, Desc: 4U half 19-inch housing, NumberOfSLots: 4", "HWModuleType: AIM0006, Position: 3",
                    "BIPath: found something", "InternalTypeName: BIO0005, FunctionType: BinaryIO", "Channel name: SO2, Desc: Signal output 2, InternalTypeName: X110.SO2, Direction: Output",
                    "Application functions:\nName: PHLPTOC, Desc: Three-phase non-directional overcurrent protection, low stage",
                    "Signal name: OPERATE", "System functions:\nName: LEDGGIO", "Missing FB descs:\nCSWI\nLPHD\nLEDGGIO\n",
                    "pictures 48x80 64x24 64x24" })
                    Assert.Contains(part, report);
                Assert.DoesNotContain("Same guids", report);
                // The verb writes its timings to the host log.
                Assert.Contains("Menu builder took: ", host.Log);

                // two type objects with one id are reported
                string device = Path.Combine(host.Folder, "device.xml");
                // A copy of the design's device file in which one id is replaced by another id, so
                // that two objects share it.
                File.WriteAllText(device, File.ReadAllText(Path.Combine(Designs, "3.0", "device.xml")).Replace("8000-000000000231", "8000-000000000111"));
                // Points IED1 at the altered copy, so the next run reads it.
                CPU.SetDeviceFilePath(host.Node("IED1"), device);
                Assert.Contains("Following guids collided:\nSame guids in Signal LEDGGIO.LED and HWChannel X110.BI1", Click(host, "Get CDS typedata", "Yes", "Close")[1]);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("<object type=\"PCM Computer Node\" caption=\"Node\"><object type=\"IEC61850 OPC Server\" caption=\"Server\">"
            + "<object type=\"IEC61850 Subnetwork\" caption=\"Subnet\"/></object></object>")]
        public void AddTypeDataMakesTheFileTheIedsTypeDataAndPlacesTheIed(string p7n)
        {
            // A temp copy of the design's device file serves as the file to add.
            string file = Path.Combine(Path.GetTempPath(), "typedata-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(Designs, "3.0", "device.xml"), file);
            using (Host host = NewHost(p7n: p7n))
            {
                IPCMNavigatorStructureObject ied = host.Node("IED1");
                try
                {
                    // Answers in turn: OK, the file dialog opened on the temp file, Yes, and OK on
                    // the result.
                    List<string> seen = Click(host, "Add Type Data", "OK", "Open:" + file, "Yes", "OK");
                    Assert.Equal(": Success :)", seen.Last());
                    // Copies are named after the IED guid and feeder. The AD and device copies go
                    // into Designs/3.0 and another AD copy goes into Designs itself.
                    string copy = Path.Combine(Designs, "3.0", ied.GuidValue + "_Feeder1_new");
                    Assert.Equal(copy + "AD.xml", ied.Dso.GetPropertyValue("ADFilePath"));
                    Assert.Equal(copy + "Device.xml", ied.Dso.GetPropertyValue("DeviceFilePath"));
                    Assert.Equal(File.ReadAllText(file), File.ReadAllText(copy + "Device.xml"));
                    Assert.True(File.Exists(Path.Combine(Designs, ied.GuidValue + "_Feeder1_newAD.xml")));
                    // The IED is placed under a subnetwork, OPC server and computer node chain in
                    // the P7n structure.
                    IPCMNavigatorStructureObject placed = host.Kernel.Navigator.GetStructure(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.P7nStructure).GetObject(ied.Dso);
                    Assert.Equal(new[] { "IEC61850 Subnetwork", "IEC61850 OPC Server", "PCM Computer Node" },
                        new[] { placed.GetParent(), placed.GetParent().GetParent(), placed.GetParent().GetParent().GetParent() }.Select(n => n.PCMObjectType.Name));
                    // With a chain already in p7n, it is reused rather than a second one created,
                    // so the root holds a single node.
                    Assert.Single(placed.GetParent().GetParent().GetParent().GetParent().GetAllNodesOnObject());
                    // These three properties take their values from the added file.
                    Assert.Equal(new object[] { "XXX", "XXXXXXXXXXXXXXXXXB", "2.0" }, new[] { "ProductTypeCode", "OrderCode", "IEDVersion" }.Select(p => ied.Dso.GetPropertyValue(p)));
                    // Three hardware modules, both in memory and in the stored configuration file.
                    Assert.Equal(3, Cds(host).HardwareModules.Length);
                    Assert.Equal(3, XElement.Load(Path.Combine(host.Folder, "data", "CDS", ied.GuidValue + ".xml")).Elements("HardwareModule").Count());
                    // Removing the AD copy and running the verb again writes it anew and sets the
                    // same path.
                    File.Delete(copy + "AD.xml");
                    Assert.Equal(": Success :)", Click(host, "Add Type Data", "OK", "Open:" + file, "Yes", "OK").Last()); // now with version letter B
                    Assert.Equal((copy + "AD.xml", true), (ied.Dso.GetPropertyValue("ADFilePath"), File.Exists(copy + "AD.xml")));
                }
                finally
                {
                    // Runs even if an assertion fails, removing every file named after the IED
                    // guid under Designs and the temp file.
                    foreach (string copy in Directory.GetFiles(Designs, ied.GuidValue + "*", SearchOption.AllDirectories))
                        File.Delete(copy);
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void GdeReadTestReadsTheUnzippedDisplayIntoTheIed()
        {
            string zipped = Path.Combine(Path.GetTempPath(), "sld-" + Guid.NewGuid().ToString("N") + ".xml.gz");
            // Writes the display XML gzip-compressed, as the verb's input.
            using (GZipStream zip = new GZipStream(File.Create(zipped), CompressionMode.Compress))
            using (StreamWriter writer = new StreamWriter(zip))
                writer.Write("<LHMIDisplay><Page name=\"SLD\"/></LHMIDisplay>");
            using (Host host = NewHost())
            {
                // The only window is the file dialog, recorded as its title and an empty proposed
                // file name.
                Assert.Equal(new[] { "Open REF615 relay file to write SLD to: " }, Click(host, "GDE Read Test", "Open:" + zipped));
                // The stored XML has a space before "/>", so the display was parsed and written
                // again, not copied byte for byte.
                Assert.Equal("<LHMIDisplay><Page name=\"SLD\" /></LHMIDisplay>", Cds(host).LHMIDisplay.Configuration);
            }
            File.Delete(zipped);
            // Path.ChangeExtension with null strips ".gz", naming the unzipped .xml copy the verb
            // leaves in the temp folder.
            File.Delete(Path.ChangeExtension(zipped, null)); // the unzipped file in the temporary folder
        }

        [Fact]
        public void GdeWriteTestSendsTheDisplayToTheIedsFtpServer()
        {
            string root = Path.Combine(Path.GetTempPath(), "ied-ftp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "LHMI"));
            // Binding port 0 lets the system choose an unused port, which is read back and
            // released for the FTP server.
            TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // pyftpdlib serves root with write access (-w) on the chosen port.
            using (Process ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d " + root) { UseShellExecute = false, RedirectStandardError = true }))
            using (Host host = NewHost(ip: "127.0.0.1:" + port))
            {
                try
                {
                    // Waits up to 50 tries for the server to accept connections.
                    for (int i = 0; i < 50 && !Listening(port); i++)
                        System.Threading.Thread.Sleep(100);
                    Cds(host).LHMIDisplay.Configuration = "<LHMIDisplay><Page name=\"SLD\" /></LHMIDisplay>";
                    // The upload opens no window.
                    Assert.Empty(Click(host, "GDE Write Test"));
                    // The uploaded file is gzip data that decompresses to exactly the configured
                    // display.
                    using (GZipStream received = new GZipStream(File.OpenRead(Path.Combine(root, "LHMI", "display.xml.gz")), CompressionMode.Decompress))
                        Assert.Equal(Cds(host).LHMIDisplay.Configuration, new StreamReader(received).ReadToEnd());
                }
                finally
                {
                    // Stops the server and removes its folder even if an assertion fails.
                    ftp.Kill();
                    Directory.Delete(root, true);
                }
            }
        }

        [Fact]
        public void ActLayoutIsLoadedFromTheOptionSetsFileAndSavedFromTheIed()
        {
            string saved = Path.Combine(Path.GetTempPath(), "layout-" + Guid.NewGuid().ToString("N") + ".xml");
            using (Host host = NewHost())
            {
                CPU.OrderNumber = null; // the verbs keep the order number of the first IED they see
                // Two functions for the layout to place.
                Cds(host).AddFunction("LD0.XGGIO110");
                Cds(host).AddFunction("CSWI1");
                // "Open" accepts the proposed file. The dialog proposes ACTLayout_A.xml from
                // Designs/3.0, the layout named by CodeA's option set.
                Assert.Equal(new[] { "Load ACT layout file: " + Path.Combine(Designs, "3.0", "ACTLayout_A.xml") }, Click(host, "Load ACT layout..", "Open"));
                // Each function gets the sheet and position the layout gives it.
                Assert.Equal(new[] { "Inputs 40,40", "Control 200,80" }, Cds(host).Functions.Select(f => f.Sheet + " " + f.Position.X + "," + f.Position.Y));

                Assert.Equal(new[] { "Save ACT layout file: " }, Click(host, "Save ACT layout..", "Save:" + saved));
                // One FunctionBlock element per function is saved.
                Assert.Equal(2, XElement.Load(saved).Descendants("FunctionBlock").Count());
            }
            File.Delete(saved);
        }

        [Fact]
        public void AFileThatCannotBeUnzippedIsReportedAndReadAsItIs()
        {
            string broken = Path.Combine(Path.GetTempPath(), "plain-" + Guid.NewGuid().ToString("N") + ".gz");
            // Plain text under a .gz name, which GZipStream cannot decompress.
            File.WriteAllText(broken, "plain text");
            using (Host host = NewHost())
            {
                // Window [0] is the file dialog and [1] the error message that follows.
                Assert.Equal("Invalid .gz file: Can't unzip file: " + broken + ".", Click(host, "GDE Read Test", "Open:" + broken, "OK")[1]);
                // The file is then read as it is, and since it is not XML that is logged too.
                Assert.Contains("Invalid XML file: " + broken, host.Log);
                Assert.Null(Cds(host).LHMIDisplay.Configuration);
            }
            string unzipped;
            // A failed unzip returns false, gives an empty string, and leaves no unzipped file in
            // the temp folder.
            Assert.False(CPU.GZipDecompress(broken, out unzipped));
            Assert.Equal("", unzipped);
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(broken))));
            File.Delete(broken);
        }

        [Theory]
        [InlineData("HBFAEAEANBA1BNN1XC", "ACTLayout_A.xml")]
        [InlineData("HBFBEAEANBA1BNN1XD", "ACTLayout_B.xml")]
        [InlineData("HBFCEAEANBA1BNN1XC", null)]
        public void TheOptionSetOfTheOrderCodeNamesTheLayoutFile(string orderCode, string layoutFile)
        {
            using (Host host = NewHost(orderCode))
            {
                IPCMNavigatorStructureObject ied = host.Node("IED1");
                OrderNumber number = new OrderNumber();
                // The product types, the product type codes document and the options are loaded,
                // in this order, before the order code is looked up.
                number.Init_ProductTypes(ied);
                number.Xml_LoadProductTypeCodesDoc(ied);
                number.InitOptions(ied);
                OptionSetConfiguration optionSet = number.GetConfiguration_of_OrderCode(ied, orderCode);
                // The third order code matches no option set, so the lookup returns null.
                Assert.Equal(layoutFile, optionSet == null ? null : optionSet.LayoutFile);
            }
        }

        [Fact]
        public void ALayoutSavedAndLoadedAgainPlacesTheFunctionsAlike()
        {
            string saved = Path.Combine(Path.GetTempPath(), "layout-" + Guid.NewGuid().ToString("N") + ".xml");
            using (Host host = NewHost())
            {
                IPCMNavigatorStructureObject ied = host.Node("IED1");
                // Writing a layout while no function has a place throws InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => new ACTLayoutWriter(ied).WriteACTLayout(saved)); // nothing placed yet
                new CPU().PopulateCDSWithPreConfiguration(ied, new List<string> { "LD0.XGGIO120", "LD0.XGGIO100", "CSWI1", "LPHD1" }, "REF615", null, null, false, false);
                new ACTLayoutReader(ied).ReadACTLayout(Path.Combine(Designs, "3.0", "ACTLayout_A.xml"));
                // Blocks named in the layout but absent from IED1 are logged. The blocks that
                // exist are still placed.
                Assert.Contains("names function blocks that IED1 does not have: LD0.XGGIO110, LD0.LEDGGIO1, XCBR1", host.Log);
                new ACTLayoutWriter(ied).WriteACTLayout(saved);
                string[] placed = Cds(host).Functions.Select(f => f.Name + "@" + f.Sheet + " " + f.Position).ToArray();
                // Clearing every sheet makes the second read the only source of the places
                // compared below.
                foreach (IFunction function in Cds(host).Functions)
                    function.Sheet = null;
                new ACTLayoutReader(ied).ReadACTLayout(saved);
                Assert.Equal(placed, Cds(host).Functions.Select(f => f.Name + "@" + f.Sheet + " " + f.Position));
                // The last function gets no sheet from the layout, so it is still unplaced after
                // reading the saved file.
                Assert.Null(Cds(host).Functions.Last().Sheet);
            }
            File.Delete(saved);
        }

        private static bool Listening(int port)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    // Wait returns false after one second without a connection. A refused
                    // connection throws AggregateException, which is caught below.
                    return client.ConnectAsync("127.0.0.1", port).Wait(1000) && client.Connected;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Clicks the verb on IED1 and answers each window that shows: a button caption, "Close", or "Button:file" for
        /// a file dialog. Returns what each window showed: "caption: message", the text box texts and picture sizes,
        /// or for a file dialog "title: proposed file".
        /// </summary>
        private static List<string> Click(Host host, string verb, params string[] answers)
        {
            // Answers are used in order. When they run out, every further window is closed.
            Queue<string> queue = new Queue<string>(answers);
            List<string> seen = new List<string>();
            List<Form> answered = new List<Form>();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    // The newest visible window not answered yet, which is the one a modal dialog
                    // just opened.
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !answered.Contains(f));
                    // Splits only at the first colon, so "Open:" followed by a full path keeps any
                    // later colons in the file name.
                    string[] answer = (queue.Count > 0 ? queue.Peek() : "Close").Split(new[] { ':' }, 2);
                    List<Control> controls = form == null ? null : All(form).ToList();
                    Button button = form == null ? null : controls.OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == answer[0]);
                    // Waits for a later tick while no window is open, or while the wanted button
                    // exists but cannot take focus yet. If no button matches, the window is closed
                    // below instead.
                    if (form == null || button != null && !button.CanSelect) // not shown yet
                        return;
                    // Marks the window so it is answered once only.
                    answered.Add(form);
                    if (queue.Count > 0)
                        queue.Dequeue();
                    // A file dialog's window keeps its FileDialog in a private owner field. For
                    // other windows Field returns null.
                    FileDialog dialog = Field(form, "owner") as FileDialog;
                    // A null message box text joins as an empty string.
                    seen.Add(dialog != null ? dialog.Title + ": " + dialog.FileName : form.Text + ": " + Field(form, "msgbox_text")
                        + string.Concat(controls.OfType<TextBoxBase>().Select(t => t.Text))
                        + (controls.OfType<PictureBox>().Any() ? "pictures" + string.Concat(controls.OfType<PictureBox>().Select(p => p.Image == null ? " none" : " " + p.Image.Width + "x" + p.Image.Height)) : ""));
                    // The file name is typed into the dialog's combo box before its button is
                    // pressed.
                    if (answer.Length > 1)
                        ((ComboBox)Field(dialog, "fileNameComboBox")).Text = answer[1];
                    if (button != null)
                        button.PerformClick();
                    else
                        form.Close();
                };
                timer.Start();
                // The verb runs on this thread, and its modal windows pump messages, so the timer
                // ticks while they are open. The using block disposes the timer once the verb
                // returns.
                host.Tiger.GetVerbs(host.Node("IED1")).Single(v => v.Caption == verb).PerformClick(host.Node("IED1"));
            }
            return seen;
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static object Field(object target, string name)
        {
            // Walks up the base types, because the field may be declared on a base class. Returns
            // null if no type declares it.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return field.GetValue(target);
            }
            return null;
        }
    }
}
