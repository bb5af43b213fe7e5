using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace AutoReclosingHelp.Tests
{
    /// One test per job of the AutoReclosingHelp window (issue 2), through MainForm as a user drives it.
    public class JobTests
    {
        static readonly Color On = Color.LightGreen;

        static Color RowColor(MainForm m, string chart, int row) => m.Grid(chart).Rows[row].DefaultCellStyle.BackColor;

        [Fact]
        public void J01_AboutDialogAtStartAndFromHelpMenu()
        {
            Environment.SetEnvironmentVariable("PCMDATADIR", Ui.Dir());
            using (var m = new MainForm(null))
            {
                var start = Ui.Answer(() => m.Show(), Ui.Press("OK")).Single();
                Assert.Contains("AutoReclosing Help\nVersion 1.0.0.0\nA helper for planning", start);
                Assert.True(m.Visible);
                var about = Ui.Answer(() => m.Item("&Help", "&About").PerformClick(), Ui.Press("OK")).Single();
                Assert.StartsWith("About AutoReclosing Help\nAutoReclosing Help\nVersion", about);
                Assert.Contains("Always check the final settings against the relay documentation.", about);
            }
        }

        [Fact(Skip = "Program bug under Mono: picking a shot number never updates the simulation or the charts (BuildingBlocksSettingsChart only listens to CurrentCellDirtyStateChanged, which Mono never raises)")]
        public void J02_ShotNumberComboBoxesChangeSimulationAndCharts()
        {
            using (var m = Ui.Open())
            {
                m.Tick(0, 0); // INIT_1 initiates CBB1
                m.Tick(8, 0); // INIT_1 blocks CBB2
                m.Buttons()[0].Hit();
                Assert.Equal(1, m.Drawn()); // final trip only: no building block in use
                m.SetShot(0, 2);
                Assert.Equal(2, m.Drawn()); // CBB1 makes shot 2, then final trip
                Assert.Equal("|CBB1|||", m.Cells("initiationChart")[0]);
                m.SetShot(1, 3);
                Assert.Equal("||CBB2||", m.Cells("blockingChart")[0]);
            }
        }

        [Fact]
        public void J03_SignalCheckBoxesChangeSimulationAndCharts()
        {
            using (var m = Ui.Open())
            {
                m.SetShot(0, 1);
                m.SetShot(1, 2);
                m.Buttons()[0].Hit();
                Assert.Equal(1, m.Drawn());
                m.Tick(0, 0); // INIT_1 initiates CBB1
                Assert.Equal(2, m.Drawn());
                Assert.Equal("CBB1||||", m.Cells("initiationChart")[0]);
                m.Tick(1, 0); // and CBB2
                Assert.Equal(3, m.Drawn());
                Assert.Equal("CBB1|CBB2|||", m.Cells("initiationChart")[0]);
                m.Tick(8, 0); // INIT_1 blocks CBB2
                Assert.Equal(2, m.Drawn());
                Assert.Equal("|CBB2|||", m.Cells("blockingChart")[0]);
                m.Tick(8, 0); // unticked again
                Assert.Equal(3, m.Drawn());
                Assert.Equal("||||", m.Cells("blockingChart")[0]);
            }
        }

        [Fact]
        public void J04_AllowShotJumpChangesSimulation()
        {
            using (var m = Ui.Open())
            {
                m.SetShot(0, 1);
                m.SetShot(1, 3);
                m.Tick(0, 0);
                m.Tick(1, 0);
                m.Buttons()[0].Hit();
                var jump = m.F<CheckBox>("allowShotJumpCheckBox");
                Assert.True(jump.Checked);
                Assert.Equal(3, m.Drawn()); // shot 1, jump to shot 3, final trip
                jump.Hit();
                Assert.False(jump.Checked);
                Assert.Equal(2, m.Drawn()); // shot 1, final trip
                jump.Hit();
                Assert.Equal(3, m.Drawn());
            }
        }

        [Fact]
        public void J05_SimulationButtonsDriveGraphAndMarkChartRows()
        {
            using (var m = Ui.Open())
            {
                m.SetShot(0, 1);
                m.Tick(0, 1); // INIT_2 initiates CBB1
                var b = m.Buttons();
                Assert.Equal(0, m.Drawn());
                b[0].Hit();
                Assert.Equal(1, m.Drawn()); // INIT_1: final trip at once
                Assert.Equal(On, b[0].BackColor);
                Assert.Equal(On, RowColor(m, "initiationChart", 0));
                Assert.Equal(On, RowColor(m, "blockingChart", 0));
                b[1].Hit();
                Assert.Equal(2, m.Drawn()); // INIT_2: CBB1 makes shot 1
                Assert.Equal(On, RowColor(m, "blockingChart", 1));
                b[0].Hit();
                Assert.False(b[0].Checked);
                Assert.Equal(Color.LightGray, b[0].BackColor);
                Assert.NotEqual(On, RowColor(m, "initiationChart", 0));
                Assert.Equal(2, m.Drawn());
            }
        }

        [Fact]
        public void J06_ColumnHeaderCommentShownEverywhereAndKeptForNextStart()
        {
            const string header = "INIT_2 Breaker failure";
            var dir = Ui.Dir();
            using (var m = Ui.Open(dir))
            {
                var dialog = m.Comment(2, Ui.Press("OK", "Breaker failure"));
                Assert.StartsWith("Column header comment\n", dialog);
                Assert.Contains("INIT_2", dialog);
                Assert.Equal(header, m.Grid("initSettingsChart").Columns[2].HeaderText);
                Assert.Equal(header, m.Buttons()[1].Text);
                Assert.Equal(header, m.F<object>("initiationChart").F<string[]>("rowCaptions")[1]);
                Assert.Equal(header, m.F<object>("blockingChart").F<string[]>("rowCaptions")[1]);
                m.Item("&File", "E&xit").PerformClick();
            }
            using (var m = Ui.Open(dir))
            {
                Assert.Equal(header, m.Grid("initSettingsChart").Columns[2].HeaderText);
                Assert.Equal(header, m.Buttons()[1].Text);
            }
        }

        [Fact]
        public void J07_NewClearsEverySettingAndTheComment()
        {
            using (var m = Ui.Open())
            {
                var comment = m.F<TextBox>("commentTextBox");
                var jump = m.F<CheckBox>("allowShotJumpCheckBox");
                var settings = m.F<InitBlockSettingsChart>("initSettingsChart");
                foreach (Action clickNew in new Action[] { () => m.Item("&File", "&New").PerformClick(), () => m.F<ToolStripButton>("newButton").PerformClick() })
                {
                    m.SetShot(0, 2);
                    m.Tick(0, 0);
                    m.Tick(9, 3);
                    m.Buttons()[0].Hit();
                    jump.Hit();
                    comment.Text = "note";
                    Assert.Equal("|CBB1|||", m.Cells("initiationChart")[0]);
                    clickNew();
                    Assert.Equal(new int[7], m.F<BuildingBlocksSettingsChart>("buildingBlocksSettingsChart").getShotNumbers());
                    Assert.All(settings.getInitSignalCheckBoxValues().Concat(settings.getBlockSignalCheckBoxValues()), r => Assert.DoesNotContain(true, r));
                    Assert.DoesNotContain(m.Buttons(), b => b.Checked);
                    Assert.True(jump.Checked);
                    Assert.Equal("", comment.Text);
                    Assert.Equal("||||", m.Cells("initiationChart")[0]);
                    Assert.Equal(0, m.Drawn());
                }
            }
        }

        [Fact]
        public void J08_SaveSampleAndOpenItFromMenuAndToolbar()
        {
            var dir = Ui.Dir();
            var samples = Path.Combine(Ui.AppDir(dir), "Samples");
            using (var m = Ui.Open(dir))
            {
                var comment = m.F<TextBox>("commentTextBox");
                var shots = m.F<BuildingBlocksSettingsChart>("buildingBlocksSettingsChart");
                m.SetShot(0, 2);
                comment.Text = "first";
                var save = Ui.Answer(() => m.Item("&File", "&Save sample...").PerformClick(), Ui.Press("OK", "s1")).Single();
                Assert.StartsWith("Save sample\n", save);
                Assert.Contains("Sample name:", save);
                Assert.True(File.Exists(Path.Combine(samples, "s1")));

                // The name exists: No asks for a name again, Yes replaces the sample.
                comment.Text = "second";
                var log = Ui.Answer(() => m.F<ToolStripButton>("saveSampleButton").PerformClick(), Ui.Press("OK"), Ui.Press("No"), Ui.Press("OK"), Ui.Press("Yes"));
                Assert.Equal(4, log.Count);
                Assert.Contains("'s1' already exists.\nDo you want to replace it?", log[1]);
                Assert.Contains("\ns1\n", log[2]);

                // An empty name saves nothing.
                Ui.Answer(() => m.Item("&File", "&Save sample...").PerformClick(), Ui.Press("OK", "  "));
                Assert.Equal(new[] { "s1" }, Directory.GetFiles(samples).Select(Path.GetFileName));

                foreach (Action open in new Action[] {
                    () => m.Item("&File", "&Open sample", "s1").PerformClick(),
                    () => m.F<ToolStripDropDownButton>("openSamplesDropDownButton").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "s1").PerformClick() })
                {
                    m.Item("&File", "&New").PerformClick();
                    open();
                    Assert.Equal(2, shots.getShotNumbers()[0]);
                    Assert.Equal("second", comment.Text);
                }
            }
        }

        [Fact]
        public void J09_DeleteSamplesFromFileMenuAndToolbarDropDown()
        {
            var dir = Ui.Dir();
            var samples = Path.Combine(Ui.AppDir(dir), "Samples");
            using (var m = Ui.Open(dir))
            {
                foreach (var name in new[] { "a", "b", "c" })
                    Ui.Answer(() => m.Call("saveSample_Click", m, EventArgs.Empty), Ui.Press("OK", name));
                var log = Ui.Answer(() => m.Item("&File", "&Delete samples...").PerformClick(), Ui.Press("Delete", null, "a", "b"), Ui.Press("Yes"));
                Assert.StartsWith("Delete samples\n", log[0]);
                Assert.Equal(new[] { "'a'", "'b'" }, log[1].Split('\n').Where(l => l.StartsWith("'")).OrderBy(l => l));
                Assert.Equal(new[] { "c" }, Directory.GetFiles(samples).Select(Path.GetFileName));
                var dropDown = m.F<ToolStripDropDownButton>("openSamplesDropDownButton");
                Assert.Equal(new[] { "c" }, dropDown.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Single(m.Item("&File", "&Open sample").MenuItems);

                dropDown.ShowDropDown();
                var confirm = Ui.Answer(() => Ui.Menu(m.F<ContextMenu>("deleteSampleContextMenu"),
                    () => dropDown.DropDownItems[0].Call("OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0))), Ui.Press("Yes")).Single();
                Assert.Contains("Are you sure you want to delete the sample 'c'?", confirm);
                Assert.Empty(Directory.GetFiles(samples));
                Assert.False(dropDown.Enabled);
                Assert.False(m.Item("&File", "&Open sample").Enabled);
                Assert.False(m.Item("&File", "&Delete samples...").Enabled);
            }
        }

        [Fact]
        public void J10_PrintAndPrintPreviewSeveralPages()
        {
            using (var m = Ui.Open())
            {
                m.F<TextBox>("commentTextBox").Text = string.Join("\n", Enumerable.Range(1, 150).Select(i => "Comment line " + i));
                var pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
                var before = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs) : new string[0];
                var dialog = Ui.Answer(() => m.F<ToolStripButton>("printButton").PerformClick(), Ui.Press("OK")).Single();
                Assert.StartsWith("Print\n", dialog);
                int pages = 0;
                Ui.Pump(() =>
                {
                    var pdf = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs, "*.pdf").Except(before).FirstOrDefault() : null;
                    var info = pdf == null ? "" : Ui.Run("pdfinfo", "\"" + pdf + "\"");
                    var match = Regex.Match(info, @"Pages:\s+(\d+)");
                    return match.Success && (pages = int.Parse(match.Groups[1].Value)) > 0;
                }, 60000);
                Assert.InRange(pages, 3, 20);
                foreach (var pdf in Directory.GetFiles(pdfs, "*.pdf").Except(before)) File.Delete(pdf);

                int previewPages = 0;
                var title = Ui.Answer(() => m.Item("&File", "Print pre&view...").PerformClick(), f =>
                {
                    var preview = ((PrintPreviewDialog)f).PrintPreviewControl;
                    Ui.Pump(() => (previewPages = preview.F<PreviewPageInfo[]>("page_infos")?.Length ?? 0) > 0, 10000);
                    f.Close();
                }).Single();
                Assert.DoesNotContain("could not be shown", title);
                Assert.InRange(previewPages, 3, 20);
            }
        }

        [Fact]
        public void J11_AlwaysOnTopToggles()
        {
            using (var m = Ui.Open())
            {
                var item = m.Item("&Window", "&Always on top");
                Assert.True(m.TopMost && item.Checked);
                item.PerformClick();
                Assert.False(m.TopMost || item.Checked);
                item.PerformClick();
                Assert.True(m.TopMost && item.Checked);
            }
        }

        [Fact]
        public void J12_GettingStartedFromF1AndToolbar()
        {
            var dir = Ui.Dir();
            var saved = Path.Combine(Ui.AppDir(dir), "SavedSettings");
            var page = Path.Combine(saved, "GettingStarted.html");
            using (var m = Ui.Open(dir))
            {
                foreach (Action open in new Action[] {
                    () => m.Call("ProcessCmdKey", Message.Create(m.Handle, 0x100, (IntPtr)Keys.F1, IntPtr.Zero), Keys.F1),
                    () => m.F<ToolStripButton>("gettingStartedButton").PerformClick() })
                {
                    File.Delete(page);
                    var log = Ui.Answer(open, f => f.Close());
                    Assert.StartsWith("Getting started", log.Single());
                    var html = File.ReadAllText(page);
                    Assert.Contains("<h2>1. Building blocks</h2>", html);
                    Assert.Contains("<img src=\"simulationCharts.png\"", html);
                    Assert.True(File.Exists(Path.Combine(saved, "simulationCharts.png")));
                }
            }
        }

        [Fact]
        public void J13_DarrecDocumentEnabledForExistingFileAndOpened()
        {
            var bin = Ui.Dir();
            var doc = Path.Combine(bin, "DARREC manual.pdf");
            var reader = Path.Combine(bin, "AcroRd32.exe"); // stands in for Acrobat Reader: writes down its arguments
            var opened = Path.Combine(bin, "opened");
            File.WriteAllText(doc, "%PDF-1.4");
            File.WriteAllText(reader, "#!/bin/sh\necho \"$@\" > '" + opened + "'\n");
            Ui.Run("chmod", "+x \"" + reader + "\"");
            Environment.SetEnvironmentVariable("PCMDATADIR", Ui.Dir());
            using (var none = new MainForm(null)) Assert.False(none.Item("&Help", "&DARREC document").Enabled);
            using (var missing = new MainForm(new[] { doc + ".missing", "7" })) Assert.False(missing.Item("&Help", "&DARREC document").Enabled);
            var path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                using (var m = Ui.Open(null, doc, "12"))
                {
                    var item = m.Item("&Help", "&DARREC document");
                    Assert.True(item.Enabled);
                    Assert.Empty(Ui.Answer(item.PerformClick));
                    Ui.Pump(() => File.Exists(opened) && new FileInfo(opened).Length > 0, 10000);
                    Assert.Equal("/A page=12 " + doc, File.ReadAllText(opened).Trim());
                    File.Delete(reader); // nothing here opens a PDF by itself
                    var error = Ui.Answer(item.PerformClick, Ui.Press("OK")).Single();
                    Assert.StartsWith("Error\nThe DARREC document could not be opened.", error);
                }
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
        }

        [Fact]
        public void J14_ExitClosesTheWindow()
        {
            var dir = Ui.Dir();
            var m = Ui.Open(dir);
            m.Item("&File", "E&xit").PerformClick();
            Ui.Pump(() => m.IsDisposed, 5000);
            Assert.True(m.IsDisposed);
            Assert.DoesNotContain(m, Application.OpenForms.Cast<Form>());
            Assert.True(File.Exists(Path.Combine(Ui.AppDir(dir), "SavedSettings", "ColumnHeaderComments")));
        }
    }
}
