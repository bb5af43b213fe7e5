/*
 * Checks MainForm's auto-reclosing rules by feeding settings into its charts and reading back what
 * it produces. Set writes shot numbers and signal settings through the chart setters and then
 * calls valuesChanged. The tests then read the initiation and blocking chart cells, count the
 * green segments the simulation graph paints, parse the saved sample and comment files, or page
 * the signals grid with DataGridViewPrinter. Each test opens its own MainForm. R4 and R5 pass one
 * folder through Ui.Open so the files written can be read back or picked up by a second MainForm.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AutoReclosingHelp.Tests;

/// The rules the jobs rest on: which building block makes a shot, shot jump, blocking, the sample file, comment storage, paging.
public class RuleTests
{
    /// Settings indexed [building block][INIT signal], from (building block, signal) pairs counted from 1.
    static bool[][] M(params (int cbb, int signal)[] on)
    {
        // Seven rows, one per building block CBB1-CBB7, each with six flags for INIT_1-INIT_6, all
        // false to begin with. So M() with no pairs means nothing is set.
        var v = Enumerable.Range(0, 7).Select(_ => new bool[6]).ToArray();
        // Pairs are counted from 1, so (7, 3) sets v[6][2]. Pair values of 0, or above 7 or 6,
        // throw IndexOutOfRangeException. A repeated pair just sets the same flag again.
        foreach (var (cbb, signal) in on) v[cbb - 1][signal - 1] = true;
        return v;
    }

    /// Puts settings into MainForm's charts and lets MainForm update the simulation and both charts.
    static void Set(MainForm m, int[] shots, bool[][] init, bool[][] block)
    {
        // ToArray hands the chart a copy, so the caller's array stays intact as the expected
        // value, as in R4's comparison with getShotNumbers.
        m.F<BuildingBlocksSettingsChart>("buildingBlocksSettingsChart").setShotNumbers(shots.ToArray());
        var settings = m.F<InitBlockSettingsChart>("initSettingsChart");
        settings.setInitSignalCheckBoxValues(init);
        settings.setBlockSignalCheckBoxValues(block);
        // Both charts are filled before valuesChanged runs, so the simulation and charts are
        // rebuilt from the complete settings.
        m.Call("valuesChanged", m);
    }

    [Fact]
    public void R1_ChartsListTheBuildingBlocksEachSignalInitiatesOrBlocksPerShot()
    {
        using var m = Ui.Open();
        // CBB4 is not in use; CBB1 and CBB7 share shot 1, CBB2 and CBB3 shot 2.
        Set(m, new[] { 1, 2, 2, 0, 5, 3, 1 }, M((1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (7, 1), (7, 3)), M((2, 2), (6, 2), (4, 6)));
        // Each string is one INIT signal row and the columns are shots 1-5. For INIT_1, CBB1 and
        // CBB7 fill shot 1 and CBB2 and CBB3 fill shot 2. CBB4 has shot 0 and is left out, CBB5
        // lands in shot 5, and CBB6 is not initiated by INIT_1. INIT_3 row: only CBB7, in its shot
        // 1.
        Assert.Equal(new[] { "CBB1, CBB7|CBB2, CBB3|||CBB5", "||||", "CBB7||||", "||||", "||||", "||||" }, m.Cells("initiationChart"));
        // INIT_2 blocks CBB2 (shot 2) and CBB6 (shot 3), giving "|CBB2|CBB6||". INIT_6 blocks
        // CBB4, which has shot 0, so that row stays empty.
        Assert.Equal(new[] { "||||", "|CBB2|CBB6||", "||||", "||||", "||||", "||||" }, m.Cells("blockingChart"));
    }

    [Fact]
    public void R2_GraphMakesEachShotOnceAndJumpsOnlyWhenAllowed()
    {
        using var m = Ui.Open();
        var jump = m.F<CheckBox>("allowShotJumpCheckBox");
        // INIT_1 initiates every building block, so only the shot numbers decide the sequence in
        // the first cases.
        var all = M((1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1));
        // Hit calls OnClick by reflection. INIT_1 then stays on for every case below, since Shots
        // never clicks it again.
        m.Buttons()[0].Hit(); // INIT_1 on
        int Shots(bool allowJump, int[] shots, bool[][] init)
        {
            jump.Checked = allowJump;
            Set(m, shots, init, M());
            // Drawn counts one green segment per shot plus one for the final trip.
            return m.Drawn() - 1; // less the final trip
        }
        // Shots 1, 2 and 3 follow each other, giving three.
        Assert.Equal(3, Shots(false, new[] { 1, 2, 3, 0, 0, 0, 0 }, all));
        // Two blocks share shot 1 and two share shot 2. Shots 1 and 2 are each counted once,
        // giving 2.
        Assert.Equal(2, Shots(false, new[] { 1, 1, 2, 2, 0, 0, 0 }, all)); // one building block a shot
        Assert.Equal(1, Shots(false, new[] { 1, 3, 0, 0, 0, 0, 0 }, all)); // no shot 2: the sequence ends
        // Shot 1 runs, then the sequence jumps over the missing shot 2 to CBB2's shot 3: 2 shots.
        Assert.Equal(2, Shots(true, new[] { 1, 3, 0, 0, 0, 0, 0 }, all)); // jumps to shot 3
        // Without shot 1 nothing starts. With jumping allowed, the next line starts at CBB2's shot
        // 2 and gives 1.
        Assert.Equal(0, Shots(false, new[] { 0, 2, 0, 0, 0, 0, 0 }, all));
        Assert.Equal(1, Shots(true, new[] { 0, 2, 0, 0, 0, 0, 0 }, all));
        // Five distinct shots. CBB5-CBB7 all sit on shot 5, which is still drawn once.
        Assert.Equal(5, Shots(true, new[] { 1, 2, 3, 4, 5, 5, 5 }, all));
        Assert.Equal(1, Shots(true, new[] { 1, 2, 0, 0, 0, 0, 0 }, M((1, 1), (2, 2)))); // CBB2 waits for INIT_2
    }

    [Fact]
    public void R3_BlockingOverridesInitiation()
    {
        using var m = Ui.Open();
        // CBB1 (shot 1) is initiated by INIT_1, INIT_3 and INIT_4, blocked by INIT_2 and INIT_4.
        Set(m, new[] { 1, 0, 0, 0, 0, 0, 0 }, M((1, 1), (1, 3), (1, 4)), M((1, 2), (1, 4)));
        var b = m.Buttons();
        int Shots(params int[] on)
        {
            // Clicks only the buttons whose state differs from the wanted set, so signals already
            // in the right state are left alone. Hit toggles a button, so clicking every button
            // would flip the ones already right.
            foreach (var i in Enumerable.Range(0, 6)) if (b[i].Checked != on.Contains(i + 1)) b[i].Hit();
            return m.Drawn() - 1;
        }
        // The first call starts from all buttons off, so only INIT_1 is clicked on.
        Assert.Equal(1, Shots(1));
        Assert.Equal(1, Shots(3));
        Assert.Equal(0, Shots(1, 2)); // the initiating signal before the blocking one
        Assert.Equal(0, Shots(2, 3)); // the blocking signal before the initiating one
        // INIT_4 both initiates and blocks CBB1, and the blocking wins.
        Assert.Equal(0, Shots(4)); // one signal both
        // Rows INIT_1, INIT_3 and INIT_4 list CBB1 under shot 1. The INIT_2 row is empty because
        // INIT_2 only blocks.
        Assert.Equal(new[] { "CBB1||||", "||||", "CBB1||||", "CBB1||||" }, m.Cells("initiationChart").Take(4));
        Assert.Equal(new[] { "||||", "CBB1||||", "||||", "CBB1||||" }, m.Cells("blockingChart").Take(4));
    }

    [Fact]
    public void R4_SampleFileRoundTripRestoresEverySettingAndTheComment()
    {
        // The same folder is given to MainForm and used below to find the saved sample file.
        var dir = Ui.Dir();
        using var m = Ui.Open(dir);
        var shots = new[] { 1, 2, 3, 4, 5, 0, 2 };
        var init = M((1, 1), (2, 2), (3, 3), (7, 6), (5, 1));
        var block = M((1, 6), (4, 2), (6, 5));
        var on = new[] { true, false, true, false, false, true };
        var jump = m.F<CheckBox>("allowShotJumpCheckBox");
        var comment = m.F<TextBox>("commentTextBox");
        var settings = m.F<InitBlockSettingsChart>("initSettingsChart");
        jump.Checked = false;
        Set(m, shots, init, block);
        // Turns on INIT_1, INIT_3 and INIT_6, matching the on array.
        foreach (var i in Enumerable.Range(0, 6)) if (on[i]) m.Buttons()[i].Hit();
        // A line break and non-ASCII characters test that the comment string survives the round
        // trip.
        comment.Text = "Line 1\nLíne 2 ✓";
        // The text is read back as the box holds it, and that value is the one expected in the
        // file and after reloading.
        var text = comment.Text;
        // The painted segments and chart texts are taken before saving, for comparison after the
        // reload.
        var drawn = m.Drawn();
        var charts = m.Cells("initiationChart").Concat(m.Cells("blockingChart")).ToArray();
        // saveSample_Click opens a dialog, which is answered with the name "rt" and OK.
        Ui.Answer(() => m.Call("saveSample_Click", m, EventArgs.Empty), Ui.Press("OK", "rt"));

        // The expected layout: a count of 7 and seven shot ints, the jump flag, then for the init
        // and the block settings a row count of 7, each row as a count of 6 and six flags. Then a
        // count of 6 and the six button states, and finally the comment as a length-prefixed
        // BinaryWriter string.
        using (var r = new BinaryReader(File.OpenRead(Path.Combine(Ui.AppDir(dir, "Samples"), "rt"))))
        {
            Assert.Equal(7, r.ReadInt32());
            Assert.Equal(shots, shots.Select(_ => r.ReadInt32()).ToArray());
            Assert.False(r.ReadBoolean());
            foreach (var values in new[] { init, block })
            {
                Assert.Equal(7, r.ReadInt32());
                foreach (var row in values)
                {
                    Assert.Equal(6, r.ReadInt32());
                    Assert.Equal(row, row.Select(_ => r.ReadBoolean()).ToArray());
                }
            }
            Assert.Equal(6, r.ReadInt32());
            Assert.Equal(on, on.Select(_ => r.ReadBoolean()).ToArray());
            Assert.Equal(text, r.ReadString());
            // The reader must sit exactly at the end, so nothing extra was written after the
            // comment.
            Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
        }

        // File > New resets the form first, so the checks below can only pass through the loaded
        // file.
        m.Item("&File", "&New").PerformClick();
        // sample_Click receives a MenuItem captioned "rt" as its sender.
        m.Call("sample_Click", new MenuItem("rt"), EventArgs.Empty);
        Assert.Equal(shots, m.F<BuildingBlocksSettingsChart>("buildingBlocksSettingsChart").getShotNumbers());
        Assert.Equal(init, settings.getInitSignalCheckBoxValues());
        Assert.Equal(block, settings.getBlockSignalCheckBoxValues());
        Assert.Equal((false, text, drawn), (jump.Checked, comment.Text, m.Drawn()));
        // A restored signal counts only if its button is both checked and coloured LightGreen.
        Assert.Equal(on, m.Buttons().Select(b => b.Checked && b.BackColor == Color.LightGreen));
        Assert.Equal(on, m.Marked("blockingChart"));
        Assert.Equal(charts, m.Cells("initiationChart").Concat(m.Cells("blockingChart")));
    }

    [Fact]
    public void R5_ColumnHeaderCommentsStoredAtDisposeAndShownByNextMainForm()
    {
        var dir = Ui.Dir();
        // Only INIT_6 ends with a comment. INIT_1's comment is removed again below.
        var expected = new[] { "INIT_1", "INIT_2", "INIT_3", "INIT_4", "INIT_5", "INIT_6 Bus B" };
        using (var m = Ui.Open(dir))
        {
            m.Comment(1, Ui.Press("OK", "Earth fault"));
            // Surrounding spaces are trimmed and a single space is put in front. "  Bus B  "
            // becomes " Bus B", as the file read below shows, and the caption becomes "INIT_6 Bus
            // B".
            m.Comment(6, Ui.Press("OK", "  Bus B  "));
            // Opening column 1 again shows its comment in the dialog, and answering with an empty
            // text removes it.
            Assert.Contains("\nEarth fault\n", m.Comment(1, Ui.Press("OK", ""))); // shown for editing, then removed
            // Cancel leaves the stored " Bus B" as it is.
            m.Comment(6, Ui.Press("Cancel", "changed"));
            Assert.Equal(expected, m.Buttons().Select(b => b.Text));
        }
        // The file is read only after the using block has disposed the first MainForm. It holds
        // six strings, an empty one for a column without a comment.
        using (var r = new BinaryReader(File.OpenRead(Path.Combine(Ui.AppDir(dir, "SavedSettings"), "ColumnHeaderComments"))))
            Assert.Equal(new[] { "", "", "", "", "", " Bus B" }, expected.Select(_ => r.ReadString()).ToArray());
        using var next = Ui.Open(dir);
        // Skip(1) passes over the row caption column, so the captions are compared from INIT_1 on.
        Assert.Equal(expected, next.Grid("initSettingsChart").Columns.Cast<DataGridViewColumn>().Skip(1).Select(c => c.HeaderText));
        Assert.Equal(expected, next.Buttons().Select(b => b.Text));
        Assert.Equal(expected, next.F<object>("initiationChart").F<string[]>("rowCaptions"));
        Assert.Equal(expected, next.F<object>("blockingChart").F<string[]>("rowCaptions"));
    }

    [Fact]
    public void R6_DataGridViewPrinterGoesOnOnTheNextPage()
    {
        using var m = Ui.Open();
        var chart = m.Grid("initSettingsChart");
        var doc = m.F<PrintDocument>("printDocument");
        var page = doc.DefaultPageSettings;
        // y of the top margin and of the lowest printable line on the default page.
        float top = page.Margins.Top, bottom = page.PaperSize.Height - page.Margins.Bottom;
        using (var bitmap = new Bitmap(page.PaperSize.Width, page.PaperSize.Height))
        using (var g = Graphics.FromImage(bitmap))
        {
            // Builds a printer that starts at the given y, with or without the "Signals" title.
            DataGridViewPrinter Printer(bool title, float y) => new DataGridViewPrinter(chart, doc, false, title, "Signals", new Font("Tahoma", 12, FontStyle.Bold),
                Color.Black, false, m.F<string[]>("initSettingsRowCaptions"), m.F<string[]>("initSettingsColumnCaptions")) { CurrentY = y };
            var whole = Printer(true, top);
            // false means everything fit on this page.
            Assert.False(whole.drawDataGridView(g));
            // Height of title plus grid when printed whole on one page.
            float height = whole.CurrentY - top;
            var untitled = Printer(false, top);
            Assert.False(untitled.drawDataGridView(g));
            // Height of the grid alone, without the title.
            float grid = untitled.CurrentY - top;

            // Half the height left: the first rows here, the rest on a short next page under the column captions.
            var split = Printer(true, bottom - height / 2);
            // true means the grid continues on another page.
            Assert.True(split.drawDataGridView(g));
            // The next page starts again at the top margin.
            Assert.Equal(top, split.CurrentY);
            Assert.False(split.drawDataGridView(g));
            // The second page holds at least half the whole height, because the column captions
            // are repeated there. It stays under the full grid height because the rows printed on
            // the first page are not repeated.
            Assert.InRange(split.CurrentY - top, height / 2, grid - 1);

            // Not even one row fits: all of it on the next page.
            var late = Printer(true, bottom - 10);
            Assert.True(late.drawDataGridView(g));
            Assert.Equal(top, late.CurrentY);
            Assert.False(late.drawDataGridView(g));
            // When nothing fit, the next page holds the title and the whole grid, equal to the
            // single-page height to one decimal place.
            Assert.Equal(height, late.CurrentY - top, 1);
        }
    }
}
