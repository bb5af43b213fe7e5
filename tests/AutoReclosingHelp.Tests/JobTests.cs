/*
 * Each job of the AutoReclosingHelp window is exercised by driving MainForm through its menus,
 * toolbar buttons, check boxes and dialogs, with Ui helpers answering the dialogs and F reading
 * private fields. Tests that keep files point PCMDATADIR at a fresh folder from Ui.Dir, so
 * samples, saved settings and column header comments start empty and stay apart. Printing needs a
 * PDF printer queue that writes into ~/PDF, plus pdfinfo and pdftotext. The DARREC test puts a
 * shell script named AcroRd32.exe first on PATH and restores PATH afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace AutoReclosingHelp.Tests;

/// One test per job of the AutoReclosingHelp window, driven through MainForm.
public class JobTests
{
    /// <summary>
    /// Reads one row of a chart as a '|'-separated string of five cells, where cell n holds the
    /// building block that makes shot n; "|CBB1|||" puts CBB1 in shot 2.
    /// </summary>
    static string Row(MainForm m, string chart, int row) => m.Cells(chart)[row];

    [Fact]
    public void AboutDialogAtStartAndFromHelpMenu()
    {
        // A fresh data folder makes the form treat this as a first start, which is when it shows
        // the about box.
        Environment.SetEnvironmentVariable("PCMDATADIR", Ui.Dir());
        using var m = new MainForm(null);
        // The about box raised by Show is checked only for its body text, while the Help menu's
        // copy below starts with its caption.
        Assert.Contains("AutoReclosing Help\nVersion 1.0.0.0\nA helper for planning", Ui.Answer(m.Show, Ui.Press("OK")).Single());
        Assert.True(m.Visible);
        var about = Ui.Answer(m.Item("&Help", "&About").PerformClick, Ui.Press("OK")).Single();
        Assert.StartsWith("About AutoReclosing Help\nAutoReclosing Help\nVersion", about);
        Assert.Contains("Always check the final settings against the relay documentation.", about);

        Environment.SetEnvironmentVariable("PCMDATADIR", null); // not set: the user's application data folder
        using var unset = new MainForm(null);
        // With PCMDATADIR cleared, the form takes LocalApplicationData plus "AutoReclosing Help"
        // as its folder.
        Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AutoReclosing Help"), unset.F<string>("applicationFolder"));
    }

    [Fact]
    public void ShotNumberComboBoxesChangeSimulationAndCharts()
    {
        using var m = Ui.Open();
        m.Tick(0, 0); // INIT_1 initiates CBB1
        m.Tick(8, 0); // and blocks CBB2
        // Button 0 simulates INIT_1, and Drawn counts the steps in the simulation graph: with
        // every shot number still 0, only the final trip is drawn.
        m.Buttons()[0].Hit();
        Assert.Equal(1, m.Drawn()); // final trip only: no building block in use
        // Giving CBB1 shot 2 adds that shot before the final trip, so Drawn becomes 2 and CBB1
        // moves to the second cell.
        m.SetShot(0, 2);
        Assert.Equal((2, "|CBB1|||"), (m.Drawn(), Row(m, "initiationChart", 0))); // CBB1 makes shot 2
        // CBB2 is already blocked by INIT_1, so its new shot 3 shows only in the blocking chart's
        // third cell.
        m.SetShot(1, 3);
        Assert.Equal("||CBB2||", Row(m, "blockingChart", 0));
    }

    [Fact]
    public void SignalCheckBoxesChangeSimulationAndCharts()
    {
        using var m = Ui.Open();
        m.SetShot(0, 1);
        m.SetShot(1, 2);
        // No signal is ticked yet, so INIT_1 leads straight to the final trip.
        m.Buttons()[0].Hit();
        Assert.Equal(1, m.Drawn());
        m.Tick(0, 0); // INIT_1 initiates CBB1
        Assert.Equal((2, "CBB1||||"), (m.Drawn(), Row(m, "initiationChart", 0)));
        m.Tick(1, 0); // and CBB2
        Assert.Equal((3, "CBB1|CBB2|||"), (m.Drawn(), Row(m, "initiationChart", 0)));
        // Blocking CBB2 removes its shot 2 from the sequence, so Drawn drops from 3 to 2 while
        // CBB2 appears in the blocking chart.
        m.Tick(8, 0); // INIT_1 blocks CBB2
        Assert.Equal((2, "|CBB2|||"), (m.Drawn(), Row(m, "blockingChart", 0)));
        // Ticking the same box again clears it, which restores three steps and empties the
        // blocking row.
        m.Tick(8, 0); // and no more
        Assert.Equal((3, "||||"), (m.Drawn(), Row(m, "blockingChart", 0)));
    }

    [Fact]
    public void AllowShotJumpChangesSimulation()
    {
        using var m = Ui.Open();
        // CBB1 makes shot 1 and CBB2 makes shot 3, and both are initiated by INIT_1, so nothing
        // makes shot 2.
        m.SetShot(0, 1);
        m.SetShot(1, 3);
        m.Tick(0, 0);
        m.Tick(1, 0);
        m.Buttons()[0].Hit();
        // The jump box starts checked, which lets the sequence go from shot 1 to shot 3.
        var jump = m.F<CheckBox>("allowShotJumpCheckBox");
        Assert.Equal((true, 3), (jump.Checked, m.Drawn())); // shot 1, jump to shot 3, final trip
        // Without the jump, shot 3 cannot follow shot 1, so the sequence ends in the final trip
        // after shot 1.
        jump.Hit();
        Assert.Equal((false, 2), (jump.Checked, m.Drawn())); // shot 1, final trip
        jump.Hit();
        Assert.Equal(3, m.Drawn());
    }

    [Fact]
    public void SimulationButtonsDriveGraphAndMarkChartRows()
    {
        using var m = Ui.Open();
        m.SetShot(0, 1);
        m.Tick(0, 1); // INIT_2 initiates CBB1
        var b = m.Buttons();
        // No simulation button is pressed yet, so the graph is empty.
        Assert.Equal(0, m.Drawn());
        b[0].Hit();
        Assert.Equal(1, m.Drawn()); // INIT_1: final trip at once
        b[1].Hit();
        Assert.Equal(2, m.Drawn()); // INIT_2: shot 1 by CBB1
        // Both pressed buttons mark their rows (INIT_1 and INIT_2) in the initiation chart.
        Assert.Equal(new[] { true, true, false, false, false, false }, m.Marked("initiationChart"));
        // Pressing INIT_1 again unchecks it and turns it gray, while INIT_2 stays green and the
        // graph keeps its two steps; only row 1 stays marked, in both charts.
        b[0].Hit();
        Assert.Equal((false, Color.LightGray, 2), (b[0].Checked, b[0].BackColor, m.Drawn()));
        Assert.Equal((true, Color.LightGreen), (b[1].Checked, b[1].BackColor));
        Assert.Equal(new[] { false, true, false, false, false, false }, m.Marked("initiationChart"));
        Assert.Equal(m.Marked("initiationChart"), m.Marked("blockingChart"));

        // A zero-width panel, simulated with empty settings, still draws and falls back to a font
        // of size 1.
        var narrow = new SimulationGraphPanel(m.F<System.Resources.ResourceManager>("resourceManager"), new int[7], new bool[7][], new bool[7][], false, new bool[6]) { Width = 0 };
        narrow.simulate(new int[7], new bool[7][], new bool[7][], false, new bool[6]); // not sized yet: the smallest font
        Assert.Equal(1, narrow.F<Font>("drawFont").Size);
    }

    [Fact]
    public void ColumnHeaderCommentShownEverywhereAndKeptForNextStart()
    {
        const string header = "INIT_2 Breaker failure";
        var dir = Ui.Dir();
        int width;
        using (var m = Ui.Open(dir))
        {
            // Answers the comment dialog of column 2 with OK and the text "Breaker failure", which
            // gets appended to the INIT_2 caption.
            var dialog = m.Comment(2, Ui.Press("OK", "Breaker failure"));
            Assert.StartsWith("Column header comment\nINIT_2\n", dialog);
            Assert.Equal(header, m.Grid("initSettingsChart").Columns[2].HeaderText);
            Assert.Equal(header, m.Buttons()[1].Text);
            Assert.Equal(header, m.F<object>("initiationChart").F<string[]>("rowCaptions")[1]);
            Assert.Equal(header, m.F<object>("blockingChart").F<string[]>("rowCaptions")[1]);
            // Kept so the next start can be checked for the same row header width.
            width = m.Grid("initiationChart").RowHeadersWidth;
            // Exit writes the comments to the saved settings folder, where the second Open reads
            // them back.
            m.Item("&File", "E&xit").PerformClick();
        }
        using (var m = Ui.Open(dir)) // the row captions get the room they have at start
            Assert.Equal((header, header, width), (m.Grid("initSettingsChart").Columns[2].HeaderText, m.Buttons()[1].Text, m.Grid("initiationChart").RowHeadersWidth));
    }

    [Fact]
    public void NewClearsEverySettingAndTheComment()
    {
        using var m = Ui.Open();
        var comment = m.F<TextBox>("commentTextBox");
        var jump = m.F<CheckBox>("allowShotJumpCheckBox");
        var settings = m.F<InitBlockSettingsChart>("initSettingsChart");
        // Both ways of starting anew must reset the same state, so every setting is changed again
        // before each one.
        foreach (var clickNew in new Action[] { m.Item("&File", "&New").PerformClick, m.F<ToolStripButton>("newButton").PerformClick })
        {
            m.SetShot(0, 2);
            m.Tick(0, 0);
            m.Tick(9, 3);
            m.Buttons()[0].Hit();
            jump.Hit();
            comment.Text = "note";
            // Confirms the changes took effect, so the checks after New prove a reset and not an
            // untouched form.
            Assert.Equal("|CBB1|||", Row(m, "initiationChart", 0));
            clickNew();
            // New sets all seven shot numbers to 0, unticks every signal and simulation button,
            // checks the jump box again, and empties the comment, the charts and the graph.
            Assert.Equal(new int[7], m.F<BuildingBlocksSettingsChart>("buildingBlocksSettingsChart").getShotNumbers());
            Assert.DoesNotContain(true, settings.getInitSignalCheckBoxValues().Concat(settings.getBlockSignalCheckBoxValues()).SelectMany(r => r));
            Assert.DoesNotContain(true, m.Buttons().Select(b => b.Checked));
            Assert.Equal((true, "", "||||", 0), (jump.Checked, comment.Text, Row(m, "initiationChart", 0), m.Drawn()));
        }
    }

    [Fact]
    public void SaveSampleAndOpenItFromMenuAndToolbar()
    {
        var dir = Ui.Dir();
        var samples = Ui.AppDir(dir, "Samples");
        using var m = Ui.Open(dir);
        var comment = m.F<TextBox>("commentTextBox");
        m.SetShot(0, 2);
        comment.Text = "first";
        // Types "s1" as the sample name; the sample gets saved as a file of exactly that name in
        // Samples.
        var save = Ui.Answer(m.Item("&File", "&Save sample...").PerformClick, Ui.Press("OK", "s1")).Single();
        Assert.StartsWith("Save sample\nSample name:", save);
        Assert.True(File.Exists(Path.Combine(samples, "s1")));

        // The name exists: No asks for a name again, Yes replaces the sample.
        comment.Text = "second";
        // Four dialogs follow: the name prompt answered with OK, the replace question answered No,
        // the prompt again still holding s1, and then Yes to replace.
        var log = Ui.Answer(m.F<ToolStripButton>("saveSampleButton").PerformClick, Ui.Press("OK"), Ui.Press("No"), Ui.Press("OK"), Ui.Press("Yes"));
        Assert.Equal(4, log.Count);
        Assert.Contains("'s1' already exists.\nDo you want to replace it?", log[1]);
        Assert.Contains("\ns1\n", log[2]);

        Ui.Answer(m.Item("&File", "&Save sample...").PerformClick, Ui.Press("OK", "  ")); // an empty name saves nothing
        Assert.Equal(new[] { "s1" }, Directory.GetFiles(samples).Select(Path.GetFileName));

        // The toolbar drop-down lists the saved sample by its name.
        var toolbar = m.F<ToolStripDropDownButton>("openSamplesDropDownButton").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "s1");
        foreach (var open in new Action[] { m.Item("&File", "&Open sample", "s1").PerformClick, toolbar.PerformClick })
        {
            m.Item("&File", "&New").PerformClick();
            open();
            // Opening after New restores shot 2 and "second", which shows the replaced content was
            // kept.
            Assert.Equal((2, "second"), (m.F<BuildingBlocksSettingsChart>("buildingBlocksSettingsChart").getShotNumbers()[0], comment.Text));
        }
    }

    [Fact]
    public void DeleteSamplesFromFileMenuAndToolbarDropDown()
    {
        var dir = Ui.Dir();
        var samples = Ui.AppDir(dir, "Samples");
        using var m = Ui.Open(dir);
        foreach (var name in new[] { "a", "b", "c" })
            Ui.Answer(() => m.Call("saveSample_Click", m, EventArgs.Empty), Ui.Press("OK", name));
        // Chooses a and b in the delete dialog, then confirms with Yes.
        var log = Ui.Answer(m.Item("&File", "&Delete samples...").PerformClick, Ui.Press("Delete", null, "a", "b"), Ui.Press("Yes"));
        Assert.StartsWith("Delete samples\n", log[0]);
        // The confirmation lists each chosen sample quoted on its own line.
        Assert.Equal(new[] { "'a'", "'b'" }, log[1].Split('\n').Where(l => l.StartsWith("'")).OrderBy(l => l));
        Assert.Equal(new[] { "c" }, Directory.GetFiles(samples).Select(Path.GetFileName));
        var dropDown = m.F<ToolStripDropDownButton>("openSamplesDropDownButton");
        // The drop-down and the Open sample menu are both rebuilt to hold only c.
        Assert.Equal(new[] { "c" }, dropDown.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        Assert.Single(m.Item("&File", "&Open sample").MenuItems);

        dropDown.ShowDropDown(); // right-click on the sample in it
        // A right mouse-up on the drop-down item opens the delete context menu, whose command asks
        // before deleting.
        var confirm = Ui.Answer(() => Ui.Menu(m.F<ContextMenu>("deleteSampleContextMenu"),
            () => dropDown.DropDownItems[0].Call("OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0))), Ui.Press("Yes")).Single();
        Assert.Contains("Are you sure you want to delete the sample 'c'?", confirm);
        Assert.Empty(Directory.GetFiles(samples));
        // With no sample left, opening and deleting are disabled everywhere.
        Assert.False(dropDown.Enabled || m.Item("&File", "&Open sample").Enabled || m.Item("&File", "&Delete samples...").Enabled);
    }

    [Fact]
    public void PrintAndPrintPreviewSeveralPages()
    {
        using var m = Ui.Open();
        // 150 comment lines force the print to run over several pages.
        m.F<TextBox>("commentTextBox").Text = string.Join("\n", Enumerable.Range(1, 150).Select(i => "Comment line " + i));
        var pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF"); // where cups-pdf puts the jobs
        Directory.CreateDirectory(pdfs);
        // Snapshots the PDFs already present, prints, then polls up to 60 seconds for a new PDF
        // whose page count pdfinfo can read, because the PDF printer writes its output later.
        void Printed(Action print)
        {
            var before = Directory.GetFiles(pdfs);
            print();
            int pages = 0;
            string pdf = null;
            Ui.Pump(() =>
            {
                pdf = Directory.GetFiles(pdfs, "*.pdf").Except(before).FirstOrDefault();
                var match = Regex.Match(pdf == null ? "" : Ui.Run("pdfinfo", "\"" + pdf + "\""), @"Pages:\s+(\d+)");
                return match.Success && (pages = int.Parse(match.Groups[1].Value)) > 0;
            }, 60000);
            try
            {
                Assert.InRange(pages, 3, 20);
                var text = Ui.Run("pdftotext", "-layout \"" + pdf + "\" -"); // what the printed pages hold, as preview shows it
                foreach (var shown in new[] { "AR sequence", "Shot number", "CBB1", "INIT_6", "Blk signals CBB7", "Initiation chart", "Comment line 150" })
                    Assert.Contains(shown, text);
                // Each comment line once, in order; a page goes on with the next line at its top margin.
                Assert.Equal(Enumerable.Range(1, 150), Regex.Matches(text, @"Comment line (\d+)").Cast<Match>().Select(l => int.Parse(l.Groups[1].Value)));
                var bbox = Ui.Run("pdftotext", "-bbox \"" + pdf + "\" -");
                // On each page after the first that holds comment lines, the first "Comment" word
                // must sit at the top margin.
                foreach (var page in bbox.Split(new[] { "<page " }, StringSplitOptions.None).Where(p => p.Contains(">Comment<")).Skip(1))
                    Assert.InRange(double.Parse(Regex.Match(page, "yMin=\"([0-9.]+)\"[^>]*>Comment<").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 54, 56.5); // not a blank line lower
                // The "Allow" word of the jump setting must fall inside the page margins.
                var jump = Regex.Match(bbox, "yMin=\"([0-9.]+)\"[^>]*>Allow<");
                Assert.InRange(double.Parse(jump.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 54, 841 - 54); // within the margins
            }
            finally { foreach (var file in Directory.GetFiles(pdfs, "*.pdf").Except(before)) File.Delete(file); }
        }
        // The toolbar print button shows the Print dialog, answered with OK.
        Printed(() => Assert.StartsWith("Print\n", Ui.Answer(m.F<ToolStripButton>("printButton").PerformClick, Ui.Press("OK")).Single()));

        int previewPages = 0;
        // Waits up to 10 seconds for the preview control to lay out pages, counts them, then
        // closes the preview.
        var preview = Ui.Answer(m.Item("&File", "Print pre&view...").PerformClick, f =>
        {
            var control = ((PrintPreviewDialog)f).PrintPreviewControl;
            Ui.Pump(() => (previewPages = control.F<PreviewPageInfo[]>("page_infos")?.Length ?? 0) > 0, 10000);
            f.Close();
        }).Single();
        Assert.DoesNotContain("could not be shown", preview);
        Assert.InRange(previewPages, 3, 20);
        var document = m.F<PrintDocument>("printDocument"); // the preview window's print button prints the document (Mono's does nothing)
        // A StandardPrintController prints without a progress dialog.
        Printed(() => { document.PrintController = new StandardPrintController(); document.Print(); });
    }

    [Fact]
    public void AlwaysOnTopToggles()
    {
        using var m = Ui.Open();
        var item = m.Item("&Window", "&Always on top");
        // The window starts on top, with the menu item checked to match.
        Assert.Equal((true, true), (m.TopMost, item.Checked));
        item.PerformClick();
        Assert.Equal((false, false), (m.TopMost, item.Checked));
        item.PerformClick();
        Assert.Equal((true, true), (m.TopMost, item.Checked));
    }

    [Fact]
    public void GettingStartedFromF1AndToolbar()
    {
        var dir = Ui.Dir();
        var page = Path.Combine(Ui.AppDir(dir, "SavedSettings"), "GettingStarted.html");
        // F1 goes through ProcessCmdKey as a key-down message; the toolbar button is clicked.
        using (var m = Ui.Open(dir))
            foreach (var open in new Action[] {
                () => m.Call("ProcessCmdKey", Message.Create(m.Handle, 0x100, (IntPtr)Keys.F1, IntPtr.Zero), Keys.F1),
                m.F<ToolStripButton>("gettingStartedButton").PerformClick })
            {
                // Deleting the page first proves that each open writes it again, along with its
                // image.
                File.Delete(page);
                Assert.StartsWith("Getting started", Ui.Answer(open, f => f.Close()).Single());
                var html = File.ReadAllText(page);
                Assert.Contains("<h2>1. Building blocks</h2>", html);
                Assert.Contains("<img src=\"simulationCharts.png\"", html);
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(page), "simulationCharts.png")));
            }
    }

    [Fact]
    public void DarrecDocumentEnabledForExistingFileAndOpened()
    {
        var bin = Ui.Dir();
        var doc = Path.Combine(bin, "DARREC manual.pdf");
        var reader = Path.Combine(bin, "AcroRd32.exe"); // stands in for Acrobat Reader: writes down its arguments
        var opened = Path.Combine(bin, "opened");
        File.WriteAllText(doc, "%PDF-1.4");
        // The script writes its arguments to "opened", which shows how the document was asked for.
        File.WriteAllText(reader, "#!/bin/sh\necho \"$@\" > '" + opened + "'\n");
        Ui.Run("chmod", "+x \"" + reader + "\"");
        Environment.SetEnvironmentVariable("PCMDATADIR", Ui.Dir());
        // Without arguments there is no document, and with a missing file the menu item stays
        // disabled too; the arguments are the document path and a page.
        using (var none = new MainForm(null)) Assert.False(none.Item("&Help", "&DARREC document").Enabled);
        using (var missing = new MainForm(new[] { doc + ".missing", "7" })) Assert.False(missing.Item("&Help", "&DARREC document").Enabled);
        var path = Environment.GetEnvironmentVariable("PATH");
        try
        {
            // Putting bin first makes the script the reader that gets found.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            using var m = Ui.Open(null, doc, "12");
            var item = m.Item("&Help", "&DARREC document");
            Assert.True(item.Enabled);
            // A successful open shows no dialog.
            Assert.Empty(Ui.Answer(item.PerformClick));
            Ui.Pump(() => File.Exists(opened) && new FileInfo(opened).Length > 0, 10000);
            // The reader gets the page as "/A page=12" ahead of the document path.
            Assert.Equal("/A page=12 " + doc, File.ReadAllText(opened).Trim());
            File.Delete(reader); // then nothing here opens a PDF
            // Without a reader, opening reports an error dialog.
            Assert.StartsWith("Error\nThe DARREC document could not be opened.", Ui.Answer(item.PerformClick, Ui.Press("OK")).Single());
        }
        finally { Environment.SetEnvironmentVariable("PATH", path); }
    }

    [Fact]
    public void ExitClosesTheWindow()
    {
        var dir = Ui.Dir();
        // Not in a using block, since Exit disposes the form itself.
        var m = Ui.Open(dir);
        m.Item("&File", "E&xit").PerformClick();
        // Polls up to 5 seconds, because the form closes through the message loop.
        Ui.Pump(() => m.IsDisposed, 5000);
        Assert.True(m.IsDisposed);
        Assert.DoesNotContain(m, Application.OpenForms.Cast<Form>());
        Assert.True(File.Exists(Path.Combine(Ui.AppDir(dir, "SavedSettings"), "ColumnHeaderComments"))); // saved on the way out
    }
}
