// Example-host commands of the IED's verbs and SCL import, and the host's handling of the windows the
// verbs open:
//
//   import <node> [<file>]        imports an SCL file into the node as the configuration wizard does
//                                 (IPCMConfigurationWizardBroker.ImportConfigurationFromWizard); without a
//                                 file the plug-in asks for one; prints the node's subtree and the node
//
// Windows: "click" and "create" run the message loop until every window the plug-in opened is closed
// (RunWindows). A run can answer the dialogs itself: EXAMPLEHOST_ANSWERS holds answers separated by ";",
// the first for the first window that shows up, and so on. An answer is the caption of the button to
// press ("OK", "Yes", "No", "Retry", "Finish", "Cancel", "Open"), "Close" to close the window, or
// "<button>:<text>" to type the text into the window first (its name, file name or text box), e.g.
//   EXAMPLEHOST_ANSWERS="OK:REF615_A;OK" ExampleHost project.xml click REF615_1 "Set IED name"
// Every window that shows up is printed ("window <title>: <its texts>") with the answer given; with no
// answer left the window waits for the user.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;

namespace ExampleHost
{
    public static partial class Program
    {
        private static Queue<string> answers;
        private static readonly List<Form> answeredWindows = new List<Form>();

        private static void Command_Import(string[] args)
        {
            IPCMNavigatorStructureObject nso = Node(args[0]);
            ((IPCMConfigurationWizardBroker)objectType).ImportConfigurationFromWizard(nso, args.Length > 1 ? Path.GetFullPath(args[1]) : null);
            PrintTree(nso);
            PrintNode(nso);
        }

        /// <summary>Starts answering the windows that show up when EXAMPLEHOST_ANSWERS is set.</summary>
        private static void AnswerDialogs()
        {
            string text = Environment.GetEnvironmentVariable("EXAMPLEHOST_ANSWERS");
            if (string.IsNullOrEmpty(text))
                return;
            answers = new Queue<string>(text.Split(';'));
            Timer timer = new Timer();
            timer.Interval = 300;
            timer.Tick += AnswerNextWindow;
            timer.Start();
        }

        /// <summary>Runs the message loop while a window is open, also one the plug-in opens later (BeginInvoke).</summary>
        private static void RunWindows()
        {
            ApplicationContext context = new ApplicationContext();
            Timer check = new Timer();
            check.Interval = 500;
            check.Tick += delegate
            {
                if (Application.OpenForms.Count == 0)
                    context.ExitThread();
            };
            check.Start();
            Application.Run(context);
            check.Dispose();
        }

        private static void AnswerNextWindow(object sender, EventArgs e)
        {
            Form window = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !answeredWindows.Contains(f));
            if (window == null)
                return;
            answeredWindows.Add(window);
            window.VisibleChanged += ForgetHiddenWindow;

            // A message box draws its text itself; Mono keeps it in the field msgbox_text.
            FieldInfo message = window.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            IEnumerable<string> texts = Controls(window).OfType<Label>().Select(l => l.Text);
            if (message != null)
                texts = texts.Concat(new[] { (string)message.GetValue(window) });
            Console.WriteLine("window " + window.Text + ": " + string.Join(" | ", texts.Select(t => t.Replace("\n", " ").Replace("\r", ""))));
            DescribeWindow(window); // text boxes, pictures, file dialogs: CommandsDebug.cs
            if (answers.Count == 0)
            {
                Console.WriteLine("  no answer left: answer it on the display");
                return;
            }

            string answer = answers.Dequeue();
            Console.WriteLine("  answer: " + answer);
            int colon = answer.IndexOf(':');
            string button = colon < 0 ? answer : answer.Substring(0, colon);
            if (colon >= 0)
            {
                // the text box, or the file name box of a file dialog
                Control box = Controls(window).FirstOrDefault(c => c.Visible && (c is TextBox
                    || c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown));
                if (box != null)
                    box.Text = answer.Substring(colon + 1);
            }
            // pressed after this tick: a window the press opens is answered by the next ticks
            if (button == "Close")
            {
                window.BeginInvoke(new MethodInvoker(window.Close));
                return;
            }
            Button target = Controls(window).OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == button);
            if (target == null)
                Console.WriteLine("  the window has no button " + button);
            else
                window.BeginInvoke(new MethodInvoker(target.PerformClick));
        }

        private static void ForgetHiddenWindow(object sender, EventArgs e)
        {
            Form window = (Form)sender;
            if (window.Visible)
                return;
            window.VisibleChanged -= ForgetHiddenWindow;
            answeredWindows.Remove(window);
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }
    }
}
