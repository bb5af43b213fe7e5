using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace AutoReclosingHelp.Tests
{
    /// Drives MainForm as a user would: its private fields and handlers by reflection, its modal dialogs answered on a timer.
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        public static T F<T>(this object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Any);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        public static object Call(this object o, string name, params object[] args)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(Any).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m == null) continue;
                try { return m.Invoke(o, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            throw new MissingMethodException(name);
        }

        public static string Dir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "arh-" + Guid.NewGuid().ToString("N"))).FullName;

        public static string AppDir(string dir) => Path.Combine(dir, "AutoReclosing Help");

        /// A MainForm on a fresh (or the given) PCMDATADIR, shown, with its about dialog answered.
        public static MainForm Open(string dir = null, params string[] args)
        {
            Environment.SetEnvironmentVariable("PCMDATADIR", dir ?? Dir());
            var m = new MainForm(args);
            Answer(() => m.Show(), Press("OK"));
            return m;
        }

        public static MenuItem Item(this MainForm m, params string[] path)
        {
            Menu menu = m.Menu;
            foreach (var text in path) menu = menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == text);
            return (MenuItem)menu;
        }

        public static void Pump(Func<bool> done, int ms = 20000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }

        public static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

        /// Runs the action; each form it opens is recorded (its text, message and controls' texts) and given the next answer.
        public static List<string> Answer(Action action, params Action<Form>[] answers)
        {
            var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var log = new List<string>();
            int n = 0;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && known.Add(f)).ToList())
                {
                    var msg = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                    log.Add(string.Join("\n", new[] { f.Text, msg }.Concat(All(f).Select(c => c.Text))));
                    var answer = n < answers.Length ? answers[n] : (Action<Form>)(x => { log.Add("UNEXPECTED"); x.Close(); });
                    n++;
                    f.BeginInvoke(new Action(() => answer(f)));
                }
            };
            timer.Start();
            try { action(); Pump(() => n >= answers.Length); Pump(() => false, 100); }
            finally { timer.Dispose(); }
            return log;
        }

        /// An answer: writes text into the first text box, ticks list items, clicks the button (or closes the form).
        public static Action<Form> Press(string button, string text = null, params string[] tick) => f =>
        {
            var controls = All(f).ToList();
            if (text != null) controls.OfType<TextBox>().First().Text = text;
            foreach (var list in controls.OfType<CheckedListBox>())
                foreach (var item in tick) list.SetItemChecked(list.Items.IndexOf(item), true);
            var b = controls.OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == button);
            if (b != null) b.PerformClick(); else f.Close();
        };

        /// Shows a context menu (show blocks in Mono's menu loop) and clicks its item.
        public static void Menu(ContextMenu menu, Action show)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { timer.Dispose(); menu.F<object>("tracker").Call("Deactivate"); menu.MenuItems[0].PerformClick(); };
            timer.Start();
            show();
        }

        /// Right-clicks a signal column header, picks "Add comment" and answers the comment dialog.
        public static string Comment(this MainForm m, int column, Action<Form> answer)
        {
            var c = m.Grid("initSettingsChart");
            return Answer(() => Menu(c.F<ContextMenu>("columnHeaderContextMenu"), () => c.Call("OnColumnHeaderMouseClick",
                new DataGridViewCellMouseEventArgs(column, -1, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)))), answer).Single();
        }

        public static DataGridView Grid(this MainForm m, string name) => m.F<DataGridView>(name);

        /// Picks a shot number in a building block's combo box and leaves the cell.
        public static void SetShot(this MainForm m, int cbb, int shot)
        {
            var c = m.Grid("buildingBlocksSettingsChart");
            c.CurrentCell = c.Rows[cbb].Cells[0];
            ((ComboBox)c.EditingControl).SelectedIndex = shot;
            c.CurrentCell = null;
        }

        /// Clicks a check box of the initiation/blocking settings chart (rows 0-6 init, 7-13 block) and leaves the cell.
        public static void Tick(this MainForm m, int row, int signal)
        {
            var c = m.Grid("initSettingsChart");
            c.CurrentCell = c.Rows[row].Cells[signal + 1];
            c.CurrentCell.Call("OnContentClick", new DataGridViewCellEventArgs(signal + 1, row));
            c.CurrentCell = c.Rows[row].Cells[0];
        }

        public static void Hit(this Control c) => c.Call("OnClick", EventArgs.Empty);

        public static CheckBox[] Buttons(this MainForm m) => m.F<CheckBox[]>("simulationInitButtons");

        /// The chart cell texts, row by row ("|" between shots).
        public static string[] Cells(this MainForm m, string chart) =>
            m.Grid(chart).Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();

        /// The green "CB open" segments the simulation graph paints: one per shot, one for the final trip.
        public static int Drawn(this MainForm m)
        {
            var p = m.F<Panel>("simulationGraphPanel");
            using (var b = new Bitmap(p.Width, p.Height))
            {
                using (var g = Graphics.FromImage(b)) p.Call("OnPaint", new PaintEventArgs(g, p.ClientRectangle));
                int y = p.F<int>("lowerLineYCoord"), runs = 0;
                bool on = false;
                for (int x = (int)p.F<SizeF>("stringSize").Width + 1; x < b.Width; x++)
                {
                    var c = b.GetPixel(x, y);
                    bool green = c.G > 100 && c.R < 60 && c.B < 60;
                    if (green && !on) runs++;
                    on = green;
                }
                return runs;
            }
        }

        public static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }
}
