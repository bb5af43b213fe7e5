/*
 * Tests the IED's context-menu verbs and its document verbs. Each host has Bay1 holding IED1 and
 * IED2, and IED1 is also referenced from P7nStructure. Verbs are triggered through Click. Any
 * windows they open are answered by Dialogs, which runs an action, then pumps a message loop and
 * answers each new window from a queue of answers. The document tests build a Documents folder
 * relative to the plug-in assembly, read the verbs of IED1 and delete the folder again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using Xunit;

namespace IEDConfigurator.Tests
{
    /// <summary>The IED's context-menu verbs (GetVerbs and their handlers) and its document verbs.</summary>
    public class VerbTests
    {
        /// <summary>
        /// The test data shows this order code gets the Fault Record Tool verb, while the same code
        /// ending in XC does not.
        /// </summary>
        private const string CodeD = "HBFAEAEANBA1BNN1XD";
        /// <summary>
        /// Made absolute so the prefix DocumentVerbs strips off the returned paths matches them
        /// exactly.
        /// </summary>
        private static readonly string Documents = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(TigerObject).Assembly.Location), "..", "..", "Documents"));

        /// <summary>
        /// IED1 carries id "ied" and P7nStructure refers to it, so the same object sits in both
        /// structures. IED2's technical key OTHER gives the Set IED name tests a name that is
        /// already taken.
        /// </summary>
        private static Host NewHost(string kernel = "", string iedProperties = "<property name=\"OrderCode\" value=\"" + CodeD + "\"/>")
        {
            return new Host("<objectType name=\"Bay\" kind=\"Bay\"/><structure type=\"PlantStructure\"><object type=\"Bay\" caption=\"Bay1\">"
                + "<object id=\"ied\" type=\"REF615\" caption=\"IED1\">" + iedProperties + "</object>"
                + "<object type=\"REF615\" caption=\"IED2\"><property name=\"SCLTechnicalKey\" value=\"OTHER\"/></object>"
                + "</object></structure><structure type=\"P7nStructure\"><object ref=\"ied\"/></structure>", kernel);
        }

        private static void Click(Host host, string verb)
        {
            // Single throws when the verb is missing or listed twice, so a test that clicks also
            // asserts that the verb is offered.
            host.Tiger.GetVerbs(host.Node("IED1")).Single(v => v.Caption == verb).PerformClick(host.Node("IED1"));
        }

        [Theory]
        [InlineData("PCM600", false, "2.8", CodeD, "Set IED name|Update IED|Fault Record Tool")]
        [InlineData("PCM600", false, "2.8", "HBFAEAEANBA1BNN1XC", "Set IED name|Update IED")]
        [InlineData("PCM600", false, "2.1", CodeD, "Set IED name")]
        [InlineData("PCMFRAME", true, "2.2", CodeD, "Configuration Wizard|Populate CDS|Get CDS typedata|Set IED name|Update IED|Fault Record Tool"
            + "|Add Type Data|GDE Read Test|GDE Write Test|Load ACT layout..|Save ACT layout..")]
        [InlineData("COM600", false, "2.8", CodeD, "Configuration Wizard")]
        [InlineData("IET600", false, "2.8", CodeD, "Configuration Wizard|Set IED name")]
        public void VerbListFollowsProductDebugModeFrameVersionAndOrderCode(string product, bool debug, string frame, string orderCode, string verbs)
        {
            // bool.ToString yields "True" or "False", so the value is lowercased to "true" or
            // "false" for the kernel attribute.
            string kernel = "productId=\"" + product + "\" debugMode=\"" + debug.ToString().ToLowerInvariant() + "\" frameVersion=\"" + frame + "\"";
            using (Host host = NewHost(kernel, "<property name=\"OrderCode\" value=\"" + orderCode + "\"/>"))
                Assert.Equal(verbs, string.Join("|", host.Tiger.GetVerbs(host.Node("IED1")).Select(v => v.Caption)));
        }

        [Fact]
        public void ConfigurationWizardFinishImportsTheChosenFileAndKeepsTheNewIed()
        {
            // The import tests' host with showWizards set, so creating an REF615 below a channel
            // opens the configuration wizard.
            using (Host host = ImportTests.NewHost("showWizards=\"true\""))
            {
                string file = ImportTests.WriteScl(host, "ied.cid", "VER_A1");
                IPCMNavigatorStructureObject ied = null;
                // "Finish:" + file types the path into the wizard's first text box or editable
                // combo box, then clicks Finish.
                Dialogs dialogs = Dialogs.Run(() => ied = host.Kernel.Navigator.ActiveStructure.CreateObject(host.Node("Channel1"), "REF615"), "Finish:" + file);
                Assert.StartsWith("Configuration Wizard - REF615", dialogs.Shown.Single());
                // The new IED is kept as the last child of Channel1.
                Assert.Same(ied, host.Node("Channel1").GetAllNodesOnObject().Last());
                Assert.Equal("VER_A1", ied.Dso.GetPropertyValue("SCLIedType"));
            }
        }

        [Theory]
        [InlineData("PCM600", false, false)]
        [InlineData("PCM600", true, true)]
        [InlineData("PCMFRAME", false, true)]
        public void ClosingTheWizardWithoutFinishDeletesTheIedFromBothStructuresOnlyOnPcm600OutsideDebugMode(string product, bool debug, bool kept)
        {
            using (Host host = NewHost("productId=\"" + product + "\" debugMode=\"" + debug.ToString().ToLowerInvariant() + "\""))
            {
                // The handler is called directly with a null sender, and the wizard is answered
                // with Cancel.
                Dialogs.Run(() => host.Tiger.wizard_Click(null, new PCMVerbEventArgs(host.Node("IED1"))), "Cancel");
                Assert.Equal(kept, host.Node("Bay1").GetAllNodesOnObject().Any(n => n.Caption == "IED1"));
                // Counting the children of the P7nStructure root shows whether the referenced IED
                // was removed from that structure too.
                Assert.Equal(kept ? 1 : 0, host.Kernel.Navigator.GetStructure(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.P7nStructure).GetRoot().GetAllNodesOnObject().Length);
            }
        }

        [Fact]
        public void SetIedNameAsksAgainForAnInvalidNameThenStoresTheNewName()
        {
            using (Host host = NewHost("", "<property name=\"SCLTechnicalKey\" value=\"IED1\"/>"))
            {
                // The first input "1BAD" is rejected, and the re-shown dialog (Shown[1]) carries
                // the error and gets "REF615_A". The final "OK" closes the confirmation.
                Dialogs dialogs = Dialogs.Run(() => Click(host, "Set IED name"), "OK:1BAD", "OK:REF615_A", "OK");
                Assert.Contains("\"1BAD\": an IED name starts with a letter", dialogs.Shown[1]);
                // That window has an empty title, so its entry starts with ": ".
                Assert.Equal(": The IED name was set.", dialogs.Shown[2]);
                Assert.Equal("REF615_A", host.Node("IED1").Dso.GetPropertyValue("SCLTechnicalKey"));
            }
        }

        [Fact]
        public void SetIedNameFailsForANameAnotherIedHas()
        {
            using (Host host = NewHost("", "<property name=\"SCLTechnicalKey\" value=\"IED1\"/>"))
            {
                // "other" collides with IED2's key "OTHER", so the name check ignores case.
                Dialogs dialogs = Dialogs.Run(() => Click(host, "Set IED name"), "OK:other", "OK");
                Assert.Equal(": Setting the IED name failed.", dialogs.Shown[1]);
                Assert.Contains("The IED name could not be set. The IED name other is used by IED2.", host.Log);
                Assert.Equal("IED1", host.Node("IED1").Dso.GetPropertyValue("SCLTechnicalKey"));
            }
        }

        [Fact]
        public void SetIedNameDoesNothingOnAnIedWithoutTechnicalKey()
        {
            // IED1 here has no SCLTechnicalKey, so clicking the verb opens no window.
            using (Host host = NewHost())
                Assert.Empty(Dialogs.Run(() => Click(host, "Set IED name")).Shown);
        }

        [Fact]
        public void UpdateIedRunsTheUpdateToolForTheNode()
        {
            // Console output is redirected to capture the update tool's message, and finally
            // restores it even if the click throws.
            TextWriter standardOutput = Console.Out;
            StringWriter output = new StringWriter();
            using (Host host = NewHost())
            {
                Console.SetOut(output);
                try { Click(host, "Update IED"); }
                finally { Console.SetOut(standardOutput); }
            }
            // Checked after the host is disposed, on the text captured while it existed.
            Assert.StartsWith("UpdateTool: would update IED IED1 (order code " + CodeD, output.ToString());
        }

        [Fact]
        public void FaultRecordToolShowsTheRecordsAndIsDisposedWhenClosed()
        {
            using (Host host = NewHost())
            {
                // "Close" closes the form instead of clicking a button, and the form must be
                // disposed afterwards.
                Dialogs dialogs = Dialogs.Run(() => Click(host, "Fault Record Tool"), "Close");
                Assert.Equal("Fault Record Tool - IED1: 2 fault record(s) of IED1.", dialogs.Shown.Single());
                Assert.True(dialogs.Windows.Single().IsDisposed);

                // Without Dialogs.Run no window is answered, so each click leaves its own form
                // open.
                Click(host, "Fault Record Tool");
                Click(host, "Fault Record Tool");
                Form[] forms = Application.OpenForms.Cast<Form>().Where(f => f.Text.StartsWith("Fault Record Tool")).ToArray();
                // Closing one form disposes only that one, so each click has a form of its own.
                forms[0].Close(); // the second one stays open
                Assert.Equal(new[] { true, false }, forms.Select(f => f.IsDisposed));
                forms[1].Close();
                Assert.True(forms[1].IsDisposed);
            }
        }

        private static void WriteDocuments(string folder, params string[] files)
        {
            // CreateDirectory also creates Documents and any missing parents.
            Directory.CreateDirectory(Path.Combine(Documents, folder));
            foreach (string file in files)
                File.WriteAllText(Path.Combine(Documents, folder, file), "");
        }

        /// <summary>The document verbs (paths relative to Documents) of IED1 with these properties and files.</summary>
        private static string[] DocumentVerbs(string iedProperties, Action writeDocuments)
        {
            // Each call starts from an empty tree, so files from an earlier test cannot add verbs.
            if (Directory.Exists(Documents))
                Directory.Delete(Documents, true);
            try
            {
                writeDocuments();
                using (Host host = NewHost("", iedProperties))
                    return host.Tiger.GetDocumentVerbs(host.Node("IED1")).Select(d => d.Caption + "=" + d.Path.Replace(Documents + Path.DirectorySeparatorChar, "")).ToArray();
            }
            finally
            {
                Directory.Delete(Documents, true);
            }
        }

        [Fact]
        public void DocumentVerbsListTheManualsAndTheHelperProgramsWithTheirArguments()
        {
            string[] verbs = DocumentVerbs("<property name=\"OrderCode\" value=\"" + CodeD + "\"/>", () => WriteDocuments(Path.Combine("EN", "IEC"),
                "615 Series Technical Manual_E.pdf", "RE_615 Parameters_1MRS756606E.htm", "AutoReclosingHelp.exe", "LabelPrint.exe"));
            // Helper programs carry their arguments after "?"; manuals and the parameter list are
            // plain paths.
            Assert.Equal(new[] { "Technical Manual=EN/IEC/615 Series Technical Manual_E.pdf", "Parameter List=EN/IEC/RE_615 Parameters_1MRS756606E.htm",
                "Auto-Reclosing Help=EN/IEC/AutoReclosingHelp.exe?\"EN/IEC/615 Series Technical Manual_E.pdf\" 154",
                "Label Printing=EN/IEC/LabelPrint.exe?\"EN/IEC/AN\"" }, verbs);
        }

        [Fact]
        public void DocumentsFallBackToTheLanguagesIecFolderThenToEnglish()
        {
            string[] verbs = DocumentVerbs("<property name=\"Language\" value=\"de-DE\"/><property name=\"Standard\" value=\"ANSI\"/>", () =>
            {
                WriteDocuments(Path.Combine("DE", "IEC"), "615 Series Installation Manual_G.pdf");
                WriteDocuments(Path.Combine("EN", "IEC"), "615 Series Operation Manual_E.pdf", "AutoReclosingHelp.exe", "LabelPrint.exe");
            });
            // The Installation Manual comes from DE/IEC and the Operation Manual from EN/IEC. With
            // no technical manual present, Auto-Reclosing Help gets no arguments, and Label
            // Printing ends in "default".
            Assert.Equal(new[] { "Installation Manual=DE/IEC/615 Series Installation Manual_G.pdf", "Operation Manual=EN/IEC/615 Series Operation Manual_E.pdf",
                "Auto-Reclosing Help=EN/IEC/AutoReclosingHelp.exe",
                "Label Printing=EN/IEC/LabelPrint.exe?\"EN/IEC/default\"" }, verbs);
        }
    }

    /// <summary>
    /// Runs an action of the plug-in and answers the windows it opens, each next window with the next answer:
    /// a button caption, "button:text" (the text typed into its text or file name box first) or "Close";
    /// then runs the message loop until every window is closed. Shown: title and texts of each window.
    /// </summary>
    internal sealed class Dialogs
    {
        /// <summary>
        /// One entry per answered window: its title, its label texts and, where the form has one,
        /// the private message box text.
        /// </summary>
        public readonly List<string> Shown = new List<string>();
        /// <summary>
        /// Each distinct form once, even if it was shown and answered several times.
        /// </summary>
        public readonly List<Form> Windows = new List<Form>();

        /// <summary>
        /// The timer ticks every 100 ms on this thread, so it also fires while action blocks in a
        /// modal dialog. After action returns, Application.Run pumps until no form is open or 30
        /// seconds have passed.
        /// </summary>
        public static Dialogs Run(Action action, params string[] answers)
        {
            Dialogs dialogs = new Dialogs();
            Queue<string> queue = new Queue<string>(answers);
            // Forms already answered; a form that hides is removed from the list so it is answered
            // again if shown again.
            List<Form> answered = new List<Form>();
            ApplicationContext context = new ApplicationContext();
            // Set only after action returns, so an empty OpenForms before that does not end the
            // loop too early.
            bool looping = false;
            // When the deadline passes, every open form is closed and the loop ends, so a stuck
            // window cannot hang a test.
            DateTime deadline = DateTime.Now.AddSeconds(30);
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    Form[] open = Application.OpenForms.Cast<Form>().ToArray();
                    if (looping && (open.Length == 0 || DateTime.Now > deadline))
                    {
                        Array.ForEach(open, f => f.Close());
                        context.ExitThread();
                        return;
                    }
                    // The newest visible form that has not been answered yet.
                    Form form = open.LastOrDefault(f => f.Visible && !answered.Contains(f));
                    if (form == null)
                        return;
                    answered.Add(form);
                    form.VisibleChanged += delegate { if (!form.Visible) answered.Remove(form); };
                    if (!dialogs.Windows.Contains(form))
                        dialogs.Windows.Add(form);
                    List<Control> controls = All(form).ToList();
                    // Message boxes keep their text in a private field instead of a Label, so that
                    // field is read through reflection when present.
                    FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    dialogs.Shown.Add(form.Text + ": " + string.Join(" ", controls.OfType<Label>().Select(l => l.Text)) + (message == null ? "" : message.GetValue(form)));
                    // Splitting at the first colon only keeps "Open:C:\x.cid" as "Open" and
                    // "C:\x.cid". Once the queue is empty, each further window is answered with
                    // "Close".
                    string[] answer = (queue.Count > 0 ? queue.Dequeue() : "Close").Split(new[] { ':' }, 2);
                    if (answer.Length > 1)
                        controls.First(c => c.Visible && (c is TextBox || c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)).Text = answer[1];
                    // The mnemonic "&" is removed, so "&Yes" matches the answer "Yes"; when no
                    // button matches, the form is closed.
                    Button button = controls.OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == answer[0]);
                    // BeginInvoke lets the Tick handler return before a click that opens a modal
                    // dialog starts blocking.
                    form.BeginInvoke(new MethodInvoker(button != null ? (MethodInvoker)button.PerformClick : form.Close));
                };
                timer.Start();
                action();
                looping = true;
                Application.Run(context);
            }
            return dialogs;
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Depth-first: each control comes before its own children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }
    }
}
