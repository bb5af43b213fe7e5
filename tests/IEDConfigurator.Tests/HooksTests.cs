/*
 * Tests for the REF615 object type's hooks and type data. Each test builds a Host, which loads a
 * generated project and registers and initializes a TigerObject, then works through the kernel,
 * the hooks or the type itself. The tests set a property and read back the stored enum, its SCL
 * copy and the captured log. They create an IED and detect the wizard it opens. They run project
 * open and close through their phases and raise the data server's post events, re-initialize the
 * type to check the cleanup of imported designs, and compare cached parameter data by reference.
 * CloseWizard has to pump a Windows Forms message loop on the test thread, because the timer it
 * uses ticks only while that loop runs.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;
using Xunit;
using Wizard = DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard;

namespace IEDConfigurator.Tests
{
    /// <summary>The REF615 object type's structure and project hooks, and the release of its type data.</summary>
    public class HooksTests
    {
        /// <summary>
        /// Two containers, each with its own ConPackRevision. The project-open test expects only
        /// the REF615 one (2.0, CRWOngoing true) to change, with "Other" staying at 1.0.
        /// </summary>
        private const string Project = "<structure type=\"PROJECT\" active=\"true\">"
            + "<object type=\"REF615\" kind=\"CONTAINER\" caption=\"Package\"><property name=\"ConPackRevision\" value=\"2.0\"/>"
            + "<property name=\"CRWOngoing\" type=\"System.Boolean\" value=\"true\"/></object>"
            + "<object type=\"Other\" kind=\"CONTAINER\" caption=\"Other\"><property name=\"ConPackRevision\" value=\"1.0\"/></object></structure>";

        /// <summary>
        /// A lowercase string is stored as the enum VER_A1, and an enum value is stored as given.
        /// "bogus" leaves the VER_A1 default that Host declares for IEDType and writes an error to
        /// the log.
        /// </summary>
        [Theory]
        [InlineData("ver_a1", PropertyDescriptorsTiger.TigerType.VER_A1, false)]
        [InlineData(PropertyDescriptorsTiger.TigerType.TEF, PropertyDescriptorsTiger.TigerType.TEF, false)]
        [InlineData("bogus", PropertyDescriptorsTiger.TigerType.VER_A1, true)]
        public void SettingIedTypeStoresTheTypeAndCopiesItToTheSclIedType(object value, PropertyDescriptorsTiger.TigerType stored, bool invalid)
        {
            using (Host host = new Host(IdentityTests.Ied("HBFAEAEANBA1BNN1XC", properties: "<property name=\"SCLIedType\"/>")))
            {
                IPCMNavigatorStructureObject ied = host.Node("IED1");
                // The value goes through the kernel rather than straight into the Dso, and the
                // asserts expect SCLIedType to follow IEDType on that path.
                host.Kernel.SetProperty(ied, "IEDType", value);
                Assert.Equal(stored, ied.Dso.GetPropertyValue("IEDType"));
                Assert.Equal(stored.ToString(), ied.Dso.GetPropertyValue("SCLIedType"));
                // Log holds everything written to standard error since the Host was built, so the
                // error text is expected only for the invalid case.
                Assert.Equal(invalid, host.Log.Contains("PCMToolException [Error]: bogus is not a valid property for IEDType"));
            }
        }

        /// <summary>
        /// The wizard is expected only when showWizards is true and productId is not COM600.
        /// Setting showWizards to false or naming COM600 each suppresses it.
        /// </summary>
        [Theory]
        [InlineData("showWizards=\"true\"", true)]
        [InlineData("showWizards=\"true\" productId=\"COM600\"", false)]
        [InlineData("showWizards=\"false\"", false)]
        public void CreatingAnIedStartsTheWizardWhenWizardsAreShownOutsideCom600(string kernel, bool started)
        {
            using (Host host = new Host(IdentityTests.Ied("HBFAEAEANBA1BNN1XC"), kernel))
            {
                IPCMNavigatorStructureObject bay = host.Node("Bay1");
                IPCMNavigatorStructureObject ied = host.Kernel.Navigator.ActiveStructure.CreateObject(bay, "REF615");
                Assert.Equal("REF615", ied.PCMObjectType.Name);
                // The wizard is looked for only after CreateObject returns, by running the message
                // loop in CloseWizard.
                Assert.Equal(started, CloseWizard());
            }
        }

        /// <summary>Runs the message loop a while, closing a configuration wizard that shows up; true if one did.</summary>
        private static bool CloseWizard()
        {
            // Both locals are captured by the Tick delegate and changed there.
            bool shown = false;
            int ticks = 0;
            // The loop is checked every 50 ms. Once no wizard has been found for more than 10
            // ticks (about 550 ms), the loop is stopped.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    Wizard wizard = Application.OpenForms.OfType<Wizard>().FirstOrDefault();
                    if (wizard != null)
                    {
                        shown = true;
                        // A found wizard is closed and does not advance the counter, so the loop
                        // keeps running until 11 further ticks pass with no wizard open.
                        wizard.Close();
                    }
                    else if (++ticks > 10)
                    {
                        timer.Stop();
                        // ExitThread ends the Application.Run below, which otherwise blocks
                        // because it was started without a form.
                        Application.ExitThread();
                    }
                };
                timer.Start();
                Application.Run();
            }
            return shown;
        }

        [Fact]
        public void ProjectOpenMarksTheContainersAndTheProjectEventsSubscribeTheCdsResync()
        {
            using (Host host = new Host(Project))
            {
                IPCMProjectHooks hooks = host.Tiger;
                ProjectDataServer pds = (ProjectDataServer)host.Kernel.ProjectDataServer;
                PCMConfigurationDataServer cds = (PCMConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer");
                IDataStructureObject package = host.Node("Package").Dso, other = host.Node("Other").Dso;

                // In the PreDoWork phase the container keeps its loaded values and nothing
                // subscribes to the resync event.
                hooks.ProjectOpen("localhost", "Test", "", HookPhase.PreDoWork);
                Assert.Equal(new object[] { "2.0", true }, new[] { package.GetPropertyValue("ConPackRevision"), package.GetPropertyValue("CRWOngoing") });
                Assert.Empty(cds.ResyncSubscribers);

                // The DEFAULT phase rewrites the REF615 container to revision 3.0 with CRWOngoing
                // false, while leaving the "Other" container alone.
                hooks.ProjectOpen("localhost", "Test", "", HookPhase.DEFAULT);
                Assert.Equal(new object[] { "3.0", false }, new[] { package.GetPropertyValue("ConPackRevision"), package.GetPropertyValue("CRWOngoing") });
                Assert.Equal("1.0", other.GetPropertyValue("ConPackRevision"));
                // The two resync handlers are expected only after the open-project post event is
                // raised, not at the hook call itself.
                pds.RaiseOpenProjectPost();
                Assert.Equal(new[] { "TigerObject.cds_CDSResyncControlsEvent", "TigerObject.Tiger_CDSResyncControlsEvent" }, cds.ResyncSubscribers);

                hooks.ProjectClose("localhost", "Test", "", HookPhase.DEFAULT);
                // After close, the close-project post event removes both resync subscriptions.
                pds.RaiseCloseProjectPost();
                Assert.Empty(cds.ResyncSubscribers);
            }
        }

        [Fact]
        public void InitializeRemovesPreviousImportedDesignsOnceWhenMarked()
        {
            using (Host host = new Host(Project))
            {
                // Design folders for revisions 2.0, 3.0 and 4.0 sit under the kernel's data
                // location.
                string designs = Path.Combine(host.Kernel.PCMDataLocation, "FIConPackImportedCID", "REF615", "Application Designs");
                string[] files = { Path.Combine(designs, "2.0", "a.cid"), Path.Combine(designs, "3.0", "ad.xml"), Path.Combine(designs, "4.0", "b.cid") };
                foreach (string file in files)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, "");
                }
                ((IPCMObjectType)new TigerObject()).Initialize(host.Kernel);
                Assert.All(files, file => Assert.True(File.Exists(file)));

                // With the marker present, the next Initialize is expected to delete the 2.0 and
                // 3.0 files, keep the 4.0 one and delete the marker itself, so a further start
                // would remove nothing.
                File.WriteAllText(Path.Combine(designs, "upda2_0a.txt"), "");
                ((IPCMObjectType)new TigerObject()).Initialize(host.Kernel);
                Assert.Equal(new[] { false, false, true, false }, files.Concat(new[] { Path.Combine(designs, "upda2_0a.txt") }).Select(File.Exists));
            }
        }

        [Fact]
        public void ReleasingTypeDataAndDisposingDropTheCachedTypeData()
        {
            using (Host host = ParameterTests.NewHost(ParameterTests.Ied("IED1", ParameterTests.CodeC, ParameterTests.Node("Function", "F1", "PHLPTOC+Settings"))))
            {
                IPCMNavigatorStructureObject function = host.Node("F1");
                IParameterTypeData[] read = host.Tiger.GetParameters(function);
                // Repeated GetParameters calls on the same node return the same instance, showing
                // that the type data is cached.
                Assert.Same(read[0], host.Tiger.GetParameters(function)[0]);

                ((DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMCDSMemoryHandling)host.Tiger).ReleaseTypedataReferences(function);
                IParameterTypeData[] reread = host.Tiger.GetParameters(function);
                Assert.NotSame(read[0], reread[0]);
                ((DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling)host.Tiger).ReleaseTypedataReferences(function);
                Assert.NotSame(reread[0], host.Tiger.GetParameters(function)[0]);

                ProjectDataServer pds = (ProjectDataServer)host.Kernel.ProjectDataServer;
                // The type holds two subscriptions on the project data server, and Dispose is
                // expected to remove them all.
                Assert.Equal(2, pds.Subscribers.Length);
                host.Tiger.Dispose();
                Assert.Empty(pds.Subscribers);
            }
        }
    }
}
