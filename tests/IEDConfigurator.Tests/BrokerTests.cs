/*
 * Checks what host.Tiger hands out for an IED node and how it handles SCL type data. A Host is
 * built from a small project of two IEDs, each given its own AD file. The tests check which
 * dispatcher and type-data broker types it returns for a frame version, and when the parsed AD
 * document is reused or loaded again. They check when the work folders are removed: after an AD
 * path change, a transaction dispatcher request or Dispose. They also check how a
 * configuration-data resync raised after project open changes IED1's functions.
 */
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;
using Xunit;

namespace IEDConfigurator.Tests
{
    /// <summary>The dispatcher and type-data brokers, the SCL type data and its memory handling, the CDS resync.</summary>
    public class BrokerTests
    {
        /// <summary>
        /// string.Format fills {0} with the IED type. IED1 starts with function PHLPTOC1 and a
        /// UsedLogicalSignals table property. IED2 has only an empty ADFilePath. Both AD paths stay
        /// empty until SetAD sets them.
        /// </summary>
        private const string Project = "<objectType name=\"Function\" kind=\"Function\"/>"
            + "<structure type=\"PlantStructure\" active=\"true\">"
            + "<object type=\"REF615\" caption=\"IED1\"><property name=\"IEDType\" value=\"{0}\"/><property name=\"ADFilePath\" value=\"\"/>"
            + "<property name=\"UsedLogicalSignals\" table=\"SCLTypeDataTable\" value=\"LD0.PHLPTOC1.Op\"/>"
            + "<object type=\"Function\" caption=\"PHLPTOC1\"><property name=\"FunctionID\" value=\"PHLPTOC1\"/></object></object>"
            + "<object type=\"REF615\" caption=\"IED2\"><property name=\"ADFilePath\" value=\"\"/></object></structure>";

        /// <summary>
        /// Each IED gets its own ad.xml in its own subfolder, so the two IEDs never share a file.
        /// </summary>
        private static Host NewHost(string frameVersion = "2.8", string iedType = "VER_A1")
        {
            Host host = new Host(string.Format(Project, iedType), "frameVersion=\"" + frameVersion + "\"");
            SetAD(host, "IED1", "ad.xml");
            SetAD(host, "IED2", "ad.xml");
            return host;
        }

        /// <summary>Gives the IED an AD document of its own in the test folder.</summary>
        private static void SetAD(Host host, string ied, string name)
        {
            // The file goes under host.Folder/<ied>/<name>. A second call with the same name
            // overwrites it.
            string file = Path.Combine(Path.Combine(host.Folder, ied), name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<commonSA:AD xmlns:commonSA=\"commonSA.dravevio.com\"><commonSA:Object type=\"FUNCTION\"/></commonSA:AD>");
            // Changing ADFilePath is what the type data later sees as a changed file.
            host.Kernel.SetProperty(host.Node(ied), "ADFilePath", file);
        }

        private static SCLTypeData SclTypeData(Host host, string ied)
        {
            // The cast throws InvalidCastException if the broker returns some other type.
            return (SCLTypeData)host.Tiger.GetSCLTypeData(host.Node(ied));
        }

        [Fact]
        public void EveryBrokerReturnsItsDispatcherForTheNode()
        {
            using (Host host = NewHost())
            {
                IPCMNavigatorStructureObject ied = host.Node("IED1");
                // The parameter dispatcher is bound to the very node it was asked for.
                Assert.Same(ied, Assert.IsType<global::ParameterDispatcher.ParameterDispatcher>(host.Tiger.GetParameterDispatcher(ied)).Nso);
                Assert.IsType<DRAVEVIO.FI.SignalMonitoringDispatcher.SignalMonitoringDispatcherTiger>(host.Tiger.GetSignalMonitoringDispatcher());
                Assert.IsType<DRCommDispatcherTiger.DRCommDispatcherTiger_2>(host.Tiger.GetDRDispatcher());
                Assert.IsType<DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger>(host.Tiger.GetConfigurationWizard());
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT.ACTDispatcher>(host.Tiger.GetPCMACTDispatcher(ied));
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSDispatcher>(host.Tiger.GetPCMConfigurationDispatcher(ied));
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher_v3>(host.Tiger.GetCDSTypeData(ied));
                Assert.IsType<LCTDispatcher>(host.Tiger.GetLCTDispatcher());
                Assert.Same(host.Kernel, Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT.CMTDispatcher>(host.Tiger.GetDispatcherBroker()).Kernel);
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT.CMTTypeDataBroker>(host.Tiger.GetTypeDataBroker());
                Assert.IsType<SCLDispatcher>(host.Tiger.GetDispatcher());
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CRW.TransactionDispatcher>(host.Tiger.GetTransactionDispatcher(ied));
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMDispatcher>(host.Tiger.GetIEDUMDispatcher());
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMTypeDataBroker>(host.Tiger.GetIEDUMTypeDataBroker());
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM.ICMDispatcher>(host.Tiger.GetIEDConfigurationMigration());
                Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability.SMTCapability>(host.Tiger.PCMCapability());
                // At the default frame version 2.8, both interface selections report
                // InterfaceVersion3.
                Assert.Equal("InterfaceVersion3", host.Tiger.GetSelectedIPCMParameterDispatcherInterfaceVersion().ToString());
                Assert.Equal("InterfaceVersion3", host.Tiger.GetSelectedInterfaceVersion(ied).ToString());
            }
        }

        [Fact]
        public void SclTypeDataComesFromTheIedsAdDocumentLoadedOnceUntilTheFileChanges()
        {
            using (Host host = NewHost())
            {
                SCLTypeData first = SclTypeData(host, "IED1");
                SCLTypeData second = SclTypeData(host, "IED1");
                Assert.IsType<SCLTypeData_4>(first);
                Assert.Same(host.Node("IED1"), first.Nso);
                // The second request for the same IED reuses the parsed AD document instead of
                // loading it again.
                Assert.Same(first.ADDocument, second.ADDocument);
                // The AD document is also copied into the type data's work folder.
                Assert.True(File.Exists(Path.Combine(first.WorkFolder, SCLTypeData.AD_COPY_FILE)) && Directory.Exists(second.WorkFolder));

                // Pointing IED1 at a new file makes the next request load that file and delete the
                // previous work folder.
                SetAD(host, "IED1", "ad2.xml");
                SCLTypeData changed = SclTypeData(host, "IED1");
                Assert.NotSame(first.ADDocument, changed.ADDocument);
                // BaseURI shows the document now comes from ad2.xml.
                Assert.EndsWith("/IED1/ad2.xml", changed.ADDocument.BaseURI);
                Assert.False(Directory.Exists(first.WorkFolder));
                // Tiger is disposed explicitly before the Host.
                host.Tiger.Dispose();
            }
        }

        [Fact]
        public void ResyncFromActSynchronizesTheFunctionsAndDropsUsedLogicalSignals()
        {
            using (Host host = NewHost())
            {
                IPCMNavigatorStructureObject ied = Resync(host, "ACT");
                // The ACT resync appends CSWI1 and XCBR1 after the existing PHLPTOC1, in the order
                // they were added to the configuration data.
                Assert.Equal(new[] { "PHLPTOC1", "CSWI1", "XCBR1" }, FunctionIds(ied));
                // The used-signals table property is gone after the resync.
                Assert.False(ied.Dso.HasProperty("UsedLogicalSignals", "SCLTypeDataTable"));
            }
        }

        /// <summary>Opens (and closes) the project as the framework does, the tool puts CSWI1 and XCBR1 into the IED's configuration data and the CDS raises the resync.</summary>
        private static IPCMNavigatorStructureObject Resync(Host host, string tool, bool close = false)
        {
            // Steps run in a fixed order: the open hook, the open-post event, the optional close
            // hook and close-post event, two functions added to the root IED object, then the
            // resync raised with the tool name and IED guid.
            IPCMNavigatorStructureObject ied = host.Node("IED1");
            ProjectDataServer pds = (ProjectDataServer)host.Kernel.ProjectDataServer;
            ((IPCMProjectHooks)host.Tiger).ProjectOpen("localhost", "Test", "", HookPhase.DEFAULT);
            pds.RaiseOpenProjectPost();
            if (close)
            {
                ((IPCMProjectHooks)host.Tiger).ProjectClose("localhost", "Test", "", HookPhase.DEFAULT);
                pds.RaiseCloseProjectPost();
            }
            PCMConfigurationDataServer cds = (PCMConfigurationDataServer)host.Kernel.GetServiceTool("ConfigurationDataServer");
            cds.GetRootIEDObject(ied).AddFunction("CSWI1");
            cds.GetRootIEDObject(ied).AddFunction("XCBR1");
            // The resync is raised after the functions are in the configuration data, so the ACT
            // case finds them to add to the IED.
            cds.RaiseCDSResyncControls(new PCMTool(tool), ied.GuidValue);
            return ied;
        }

        private static string[] FunctionIds(IPCMNavigatorStructureObject ied)
        {
            // One FunctionID per node under the IED, in the order the navigator returns them.
            return ied.GetAllNodesOnObject().Select(function => (string)function.Dso.GetPropertyValue("FunctionID")).ToArray();
        }

        /// <summary>
        /// Older frame versions get older DR and CDS dispatchers and older SCL type data: 2.0 gets
        /// the base SCLTypeData, 2.2 gets SCLTypeData_2 and 2.4 gets SCLTypeData_4.
        /// </summary>
        [Theory]
        [InlineData("2.0", typeof(DRCommDispatcherTiger.DRCommDispatcherTiger), typeof(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher), typeof(SCLTypeData))]
        [InlineData("2.2", typeof(DRCommDispatcherTiger.DRCommDispatcherTiger_2), typeof(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher), typeof(SCLTypeData_2))]
        [InlineData("2.4", typeof(DRCommDispatcherTiger.DRCommDispatcherTiger_2), typeof(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher_v3), typeof(SCLTypeData_4))]
        public void FrameVersionChoosesTheDispatchersAndTypeData(string frameVersion, Type dr, Type cds, Type scl)
        {
            using (Host host = NewHost(frameVersion))
            {
                Assert.IsType(dr, host.Tiger.GetDRDispatcher());
                Assert.IsType(cds, host.Tiger.GetCDSTypeData(host.Node("IED1")));
                Assert.IsType(scl, SclTypeData(host, "IED1"));
                // PCMCapability is null at these frame versions, while at 2.8 it returns
                // SMTCapability.
                Assert.Null(host.Tiger.PCMCapability());
                host.Tiger.Dispose();
            }
        }

        [Fact]
        public void WithSeveralIedsOnlyTheIedAskedLastKeepsItsAdDocument()
        {
            using (Host host = NewHost())
            {
                SCLTypeData ied1 = SclTypeData(host, "IED1");
                SCLTypeData ied2 = SclTypeData(host, "IED2");
                // IED2 was asked for last, so asking for it again reuses its document.
                Assert.Same(ied2.ADDocument, SclTypeData(host, "IED2").ADDocument);
                // Asking for IED1 after IED2 loads IED1's document again, and that in turn drops
                // IED2's. So the next IED2 request also gets a new one.
                Assert.NotSame(ied1.ADDocument, SclTypeData(host, "IED1").ADDocument);
                Assert.NotSame(ied2.ADDocument, SclTypeData(host, "IED2").ADDocument);
                host.Tiger.Dispose();
            }
        }

        [Fact]
        public void TransactionDispatcherAndDisposeRemoveTheWorkFolders()
        {
            using (Host host = NewHost())
            {
                SCLTypeData before = SclTypeData(host, "IED1");
                // Asking for a transaction dispatcher removes the work folder of the type data
                // loaded so far.
                host.Tiger.GetTransactionDispatcher(host.Node("IED1"));
                Assert.False(Directory.Exists(before.WorkFolder));
                // The next request loads the document again and creates a new work folder.
                SCLTypeData after = SclTypeData(host, "IED1");
                Assert.NotSame(before.ADDocument, after.ADDocument);
                Assert.True(Directory.Exists(after.WorkFolder));
                host.Tiger.Dispose();
                // Dispose removes the last work folder as well.
                Assert.False(Directory.Exists(after.WorkFolder));
            }
        }

        /// <summary>
        /// Neither case with the project open adds functions: another tool's name, or ACT with IED
        /// type REF620. Both still drop UsedLogicalSignals. With the project closed before the
        /// resync, both the functions and the property stay.
        /// </summary>
        [Theory]
        [InlineData("PCM600 Signal Matrix", "VER_A1", false)]
        [InlineData("ACT", "REF620", false)]
        [InlineData("ACT", "VER_A1", true)]
        public void OtherToolsOtherIedTypesAndAClosedProjectLeaveTheFunctions(string tool, string iedType, bool close)
        {
            using (Host host = NewHost("2.8", iedType))
            {
                IPCMNavigatorStructureObject ied = Resync(host, tool, close);
                Assert.Equal(new[] { "PHLPTOC1" }, FunctionIds(ied));
                // The property remains only when close is true.
                Assert.Equal(close, ied.Dso.HasProperty("UsedLogicalSignals", "SCLTypeDataTable"));
            }
        }
    }
}
