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

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)] // Mono's WinForms runs on one thread at a time

namespace AutoReclosingHelp.Tests;

/// Drives MainForm as a user would: private fields and handlers by reflection, modal dialogs answered on a timer.
static class Ui
{
    /// <summary>
    /// DeclaredOnly because Types walks the hierarchy itself: each type is asked only for its own
    /// members, so private fields and methods of base classes are found too.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
    /// <summary>
    /// The process id keeps concurrent test runs apart; every Dir folder lives under this root, so
    /// one delete removes them all.
    /// </summary>
    static readonly string Root = Path.Combine(Path.GetTempPath(), "AutoReclosingHelp.Tests-" + Process.GetCurrentProcess().Id);

    static Ui()
    {
        // A failed delete is swallowed so that cleanup never throws while the domain or process is
        // ending.
        EventHandler clean = (s, e) => { try { Directory.Delete(Root, true); } catch (Exception) { } };
        AppDomain.CurrentDomain.DomainUnload += clean;
        AppDomain.CurrentDomain.ProcessExit += clean;
    }

    /// <summary>
    /// The most derived type that declares the field wins; First throws when no type in the chain
    /// has it.
    /// </summary>
    public static T F<T>(this object o, string name) =>
        (T)Types(o).Select(t => t.GetField(name, Any)).First(f => f != null).GetValue(o);

    public static object Call(this object o, string name, params object[] args)
    {
        // Matched by name and argument count only, most derived type first; argument types are not
        // compared, so same-count overloads resolve to whichever comes first.
        var m = Types(o).SelectMany(t => t.GetMethods(Any)).First(x => x.Name == name && x.GetParameters().Length == args.Length);
        // The inner exception is rethrown with its own stack so a test sees the handler's failure,
        // not TargetInvocationException.
        try { return m.Invoke(o, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
    }

    static IEnumerable<Type> Types(object o) { for (var t = o.GetType(); t != null; t = t.BaseType) yield return t; }

    /// A fresh folder, removed when the tests end.
    public static string Dir() => Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;

    public static string AppDir(string dir, string sub) => Path.Combine(dir, "AutoReclosing Help", sub);

    /// A MainForm on a fresh (or the given) PCMDATADIR, shown, its about dialog answered.
    public static MainForm Open(string dir = null, params string[] args)
    {
        // Set before the form is constructed; it is process-wide, which the disabled
        // parallelization keeps per test.
        Environment.SetEnvironmentVariable("PCMDATADIR", dir ?? Dir());
        var m = new MainForm(args);
        // Show brings up the about dialog; Answer pumps until that one answer is handed out.
        Answer(m.Show, Press("OK"));
        return m;
    }

    /// <summary>
    /// Path is menu texts from the top; Single throws on a missing or duplicated text at any level.
    /// </summary>
    public static MenuItem Item(this MainForm m, params string[] path) =>
        (MenuItem)path.Aggregate((Menu)m.Menu, (menu, text) => menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == text));

    /// <summary>
    /// Returns quietly on timeout as well as on done, so the caller must assert the outcome.
    /// DoEvents lets timers tick and BeginInvoke'd answers run.
    /// </summary>
    public static void Pump(Func<bool> done, int ms = 20000)
    {
        var end = DateTime.Now.AddMilliseconds(ms);
        while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
    }

    /// <summary>
    /// Depth first, each parent before its children.
    /// </summary>
    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

    /// Runs the action; each form it opens is recorded (title, message, texts of its controls) and given the next answer.
    public static List<string> Answer(Action action, params Action<Form>[] answers)
    {
        // Forms already open before the action are never recorded or answered.
        var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        var log = new List<string>();
        int n = 0;
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // known.Add is false for a form already seen, so each form is handled once; the list
            // is a snapshot taken before forms are logged.
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !(f is MainForm) && known.Add(f)).ToList())
            {
                // Only message boxes have this private field; for other forms it is null and is
                // left out of the log line.
                var msg = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                log.Add(string.Join("\n", new[] { f.Text, msg }.Where(t => t != null).Concat(All(f).Select(c => c.Text))));
                // A form beyond the given answers is logged as UNEXPECTED and closed, so a modal
                // loop cannot hang the test.
                var answer = n < answers.Length ? answers[n] : x => { log.Add("UNEXPECTED"); x.Close(); };
                n++;
                // Deferred so the answer runs after the tick, inside the dialog's own loop; a
                // failing answer is logged and its form closed instead of throwing out of the
                // loop.
                f.BeginInvoke(new Action(() => { try { answer(f); } catch (Exception x) { log.Add("ERROR " + x); f.Close(); } }));
            }
        };
        timer.Start();
        // Waits until every answer is handed out (at most 20 s), then pumps 100 ms more so the
        // last deferred answer runs.
        try { action(); Pump(() => n >= answers.Length); Pump(() => false, 100); }
        finally { timer.Dispose(); }
        return log;
    }

    /// An answer: writes the text into the first text box, ticks list items, clicks the button (or closes the form).
    public static Action<Form> Press(string button, string text = null, params string[] tick) => f =>
    {
        var controls = All(f).ToList();
        // Only the first text box; First throws when the form has none, which Answer logs as
        // ERROR.
        if (text != null) controls.OfType<TextBox>().First().Text = text;
        foreach (var list in controls.OfType<CheckedListBox>())
            foreach (var item in tick) list.SetItemChecked(list.Items.IndexOf(item), true);
        // Mnemonic ampersands are stripped, so "&OK" matches "OK".
        var b = controls.OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == button);
        if (b != null) b.PerformClick(); else f.Close();
    };

    /// Shows a context menu (Mono runs a menu loop in Show) and clicks its item. Mono's timers tick in that loop only
    /// under an ApplicationContext, which Application.Run gives the program; here one is given for the while.
    public static void Menu(ContextMenu menu, Action show)
    {
        // Mono's internal per-thread state; this only works on Mono's WinForms.
        var thread = typeof(Application).GetNestedType("MWFThread", BindingFlags.NonPublic);
        var current = thread.GetProperty("Current", Any).GetValue(null);
        var context = thread.GetProperty("Context", Any);
        var old = context.GetValue(current);
        var timer = new Timer { Interval = 100 };
        // The timer disposes itself so it fires once; Deactivate ends the menu loop, then the
        // first item, always index 0, is clicked.
        timer.Tick += (s, e) => { timer.Dispose(); menu.F<object>("tracker").Call("Deactivate"); menu.MenuItems[0].PerformClick(); };
        context.SetValue(current, new ApplicationContext());
        timer.Start();
        // The previous context is restored even when show throws.
        try { show(); } finally { context.SetValue(current, old); }
    }

    /// Right-clicks a signal column header, picks "Add comment" and answers the comment dialog.
    public static string Comment(this MainForm m, int column, Action<Form> answer)
    {
        var c = m.Grid("initSettingsChart");
        // Row index -1 is the column header; Single requires exactly one window, the comment
        // dialog.
        return Answer(() => Menu(c.F<ContextMenu>("columnHeaderContextMenu"), () => c.Call("OnColumnHeaderMouseClick",
            new DataGridViewCellMouseEventArgs(column, -1, 5, 5, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0)))), answer).Single();
    }

    public static DataGridView Grid(this MainForm m, string name) => m.F<DataGridView>(name);

    /// Picks a shot number in a building block's combo box as a user does; the cell stays current.
    public static void SetShot(this MainForm m, int cbb, int shot)
    {
        var c = m.Grid("buildingBlocksSettingsChart");
        c.CurrentCell = null; // a click on the cell begins editing it
        c.CurrentCell = c.Rows[cbb].Cells[0];
        // EditingControl exists only while the cell is being edited, hence the reset above.
        var box = (ComboBox)c.EditingControl;
        box.SelectedIndex = shot;
        // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so it is raised
        // as a user pick would.
        box.Call("OnSelectionChangeCommitted", EventArgs.Empty);
    }

    /// Clicks a check box of the signals chart (rows 0-6 initiate, 7-13 block CBB1-7); the cell stays current.
    public static void Tick(this MainForm m, int row, int signal)
    {
        var c = m.Grid("initSettingsChart");
        // Column 0 is not a signal, so signal n sits in column n + 1.
        c.CurrentCell = c.Rows[row].Cells[signal + 1];
        c.Call("OnCellContentClick", new DataGridViewCellEventArgs(signal + 1, row));
    }

    public static void Hit(this Control c) => c.Call("OnClick", EventArgs.Empty);

    public static CheckBox[] Buttons(this MainForm m) => m.F<CheckBox[]>("simulationInitButtons");

    /// The chart's cell texts, a row a string, "|" between the shots.
    public static string[] Cells(this MainForm m, string chart) =>
        m.Grid(chart).Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();

    public static bool[] Marked(this MainForm m, string chart) =>
        m.Grid(chart).Rows.Cast<DataGridViewRow>().Select(r => r.DefaultCellStyle.BackColor == Color.LightGreen).ToArray();

    /// The green "CB open" segments the simulation graph paints: one a shot, one for the final trip.
    public static int Drawn(this MainForm m)
    {
        var p = m.F<Panel>("simulationGraphPanel");
        using var b = new Bitmap(p.Width, p.Height);
        using (var g = Graphics.FromImage(b)) p.Call("OnPaint", new PaintEventArgs(g, p.ClientRectangle));
        // The scan runs along the lower line, starting just right of the label text.
        int y = p.F<int>("lowerLineYCoord"), runs = 0;
        bool on = false;
        for (int x = (int)p.F<SizeF>("stringSize").Width + 1; x < b.Width; x++)
        {
            var c = b.GetPixel(x, y);
            // A run is counted where green begins after a non-green pixel: green, green, gap,
            // green gives 2.
            if (c.G > 100 && c.R < 60 && c.B < 60) { runs += on ? 0 : 1; on = true; } else on = false;
        }
        return runs;
    }

    public static string Run(string file, string args)
    {
        // ReadToEnd returns only when the process closes its output; standard error is not
        // redirected.
        using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            return p.StandardOutput.ReadToEnd();
    }
}
