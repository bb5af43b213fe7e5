/*
 * Tests for the REF615 type's identity and properties. Ied builds the structure XML that most of
 * the tests load into a Host. The tests check names, icon and group, and accepted parents per
 * structure type. They check the structure hooks' answers for an IED child, and the single
 * IEC61850 protocol with its front and rear ports. They check which object tools appear for each
 * structure, order-code suffix, debug mode and frame version. They also check the type's own
 * properties, the property grid object, and which revision property stays browsable.
 */
using System.ComponentModel;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using Xunit;

namespace IEDConfigurator.Tests
{
    /// <summary>The REF615 object type's identity, its properties and its property attributes.</summary>
    public class IdentityTests
    {
        /// <summary>
        /// Common start and end of the PCMIED tool lists; the cases differ only in the tools
        /// between them.
        /// </summary>
        private const string Head = "PST,Signal Monitoring,DRHToolPCM600,", Tail = "CommunicationManagmentTool,IedUmConfigurationTool,CMTFor61850";

        /// <summary>An IED "IED1" (selected) under a bay in the active structure.</summary>
        internal static string Ied(string orderCode, string structure = "PCMIED", string properties = "")
        {
            // Bay "Bay1" holds "IED1", which is selected. Extra property XML is placed after
            // OrderCode inside the IED element.
            return "<structure type=\"" + structure + "\" active=\"true\"><object type=\"Bay\" kind=\"Bay\" caption=\"Bay1\">"
                + "<object type=\"REF615\" caption=\"IED1\" selected=\"true\"><property name=\"OrderCode\" value=\"" + orderCode + "\"/>"
                + properties + "</object></object></structure>";
        }

        [Fact]
        public void IdentityComesFromTheResourcesAndTheConPack()
        {
            using (Host host = new Host(Ied("HBFAEAEANBA1BNN1XC")))
            {
                IPCMObjectType_v2 type = host.Tiger;
                IPCMStructureHooks hooks = host.Tiger;
                IPCMNavigatorStructureObject ied = host.Node("IED1");
                Assert.Equal(new object[] { "REF615", "REF615", "REF615 feeder protection and control IED", "615 series", DataStructureObjectType.IED, true },
                    new object[] { type.Name, type.Caption, type.Description, type.Group, type.Type, type.Visible });
                // The type itself exposes no data servers.
                Assert.Null(type.DataServers);
                Assert.Equal(16, type.Icon.Width);
                // Accepted parents depend on the structure: bay or voltage level in PCMIED,
                // substation in PCMLN, and none (null) in PlantStructure.
                Assert.Equal(new[] { DataStructureObjectType.Bay, DataStructureObjectType.VoltageLevel }, type.GetAcceptedParentsByType(DataStructureType.PCMIED));
                Assert.Equal(new[] { DataStructureObjectType.Substation }, type.GetAcceptedParentsByType(DataStructureType.PCMLN));
                Assert.Null(type.GetAcceptedParentsByType(DataStructureType.PlantStructure));
                Assert.Equal(new[] { "IEC61850 Subnetwork", "Bay", "IEDGroup" }, type.GetAcceptedParentsByName(DataStructureType.PCMIED));
                Assert.Equal("IED", type.GetMemberObjectType(ied));
                // An IED child may be deleted and renamed but not moved or copied.
                Assert.Equal(new[] { true, true, false, false },
                    new[] { hooks.AcceptChildDelete(ied), hooks.AcceptChildCaptionChange(ied), hooks.AcceptChildMove(ied), hooks.AcceptChildCopy(ied) });

                PCMProtocolDefinition_v2 protocol = host.Tiger.SupportedProtocols.Single();
                Assert.Equal("IEC61850", protocol.Name);
                Assert.Equal(new[] { "Front port 192.168.0.254 True", "Rear port 1 192.168.2.10 False" }, protocol.Ports.Cast<PCMIEC61850CommunicationPortDefinition_v2>()
                    .Select(p => p.Name + " " + p.DefaultIPAddress + " " + p.IsFrontPort));
            }
        }

        /// <summary>
        /// Example: "XC" with debug on adds ICM and ACTMain before SMT, while with debug off only
        /// SMT stays. "XD" adds GDE. With debug off, "XD" keeps ACTMain and GDE at frame 2.8 but
        /// only SMT at 2.7. PCMLN gives just LNWizard, and PlantStructure gives null.
        /// </summary>
        [Theory]
        [InlineData("PCMLN", "XC", false, "2.8", "LNWizard")]
        [InlineData("PlantStructure", "XC", false, "2.8", null)]
        [InlineData("PCMIED", "XA", true, "2.8", Head + "SMT," + Tail)]
        [InlineData("PCMIED", "XB", true, "2.8", Head + "ICM,SMT," + Tail)]
        [InlineData("PCMIED", "XC", true, "2.8", Head + "ICM,ACTMain,SMT," + Tail)]
        [InlineData("PCMIED", "XC", false, "2.8", Head + "SMT," + Tail)]
        [InlineData("PCMIED", "XD", true, "2.7", Head + "ICM,ACTMain,SMT,GDE," + Tail)]
        [InlineData("PCMIED", "XD", false, "2.8", Head + "ACTMain,SMT,GDE," + Tail)]
        [InlineData("PCMIED", "XD", false, "2.7", Head + "SMT," + Tail)]
        public void ObjectToolsFollowStructureOrderCodeDebugModeAndFrameVersion(string structure, string version, bool debug, string frame, string tools)
        {
            string kernel = "debugMode=\"" + debug.ToString().ToLowerInvariant() + "\" frameVersion=\"" + frame + "\"";
            // The last two characters of the order code vary per case.
            using (Host host = new Host(Ied("HBFAEAEANBA1BNN1" + version, structure), kernel))
            {
                string[] objectTools = host.Tiger.ObjectTools;
                // A null tool array is compared as null rather than joined.
                Assert.Equal(tools, objectTools == null ? null : string.Join(",", objectTools));
            }
        }

        [Fact]
        public void PropertiesAreTheGlobalizedOwnOnesAndThoseOfThePropertyGrid()
        {
            using (Host host = new Host(Ied("HBFAEAEANBA1BNN1XC")))
            {
                IPCMNavigatorStructureObject ied = host.Node("IED1");
                // This overload describes the type object itself; only its browsable entries, read
                // from the TigerObject, are checked.
                PropertyDescriptorCollection own = ((IPCMObjectType)host.Tiger).GetProperties(ied);
                Assert.Equal(new[] { "Caption [Appearance] = REF615", "Description [Appearance] = REF615 feeder protection and control IED" },
                    own.Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).Select(p => p.DisplayName + " [" + p.Category + "] = " + p.GetValue(host.Tiger)).OrderBy(p => p));

                // The v2 overload returns a grid object whose properties are listed in declaration
                // order through TypeDescriptor.
                object grid = ((IPCMObjectType_v2)host.Tiger).GetProperties(ied);
                Assert.Equal(new[] { "IEDType [Hardware] = TEF", "RevisionTiger [Hardware] = None", "OrderCode [Order Code] = ", "ProductTypeCode [Order Code] = ",
                    "ConPackRevision [Misc] = 3.0", "ConPackBuild [Misc] = " },
                    TypeDescriptor.GetProperties(grid).Cast<PropertyDescriptor>().Select(p => p.Name + " [" + p.Category + "] = " + p.GetValue(grid)));
            }
        }

        [Fact]
        public void OnlyTheRevisionPropertyOfTheIedsOwnTypeIsShown()
        {
            // IEDType is given in lowercase, and REVISIONTEF starts as not browsable while
            // REVISIONVER_A1 has no attribute.
            string revisions = "<property name=\"IEDType\" value=\"tef\"/><property name=\"REVISIONVER_A1\"/><property name=\"REVISIONTEF\" browsable=\"false\"/>";
            using (Host host = new Host(Ied("HBFAEAEANBA1BNN1XC", properties: revisions)))
            {
                IDataStructureObject dso = host.Node("IED1").Dso;
                host.Tiger.InitializePropertyAttributes(dso, host.Tiger);
                // After initialization the revision property matching the IED's own type is
                // browsable and the other revision property is hidden.
                Assert.Equal(new[] { "IEDType True", "OrderCode True", "REVISIONVER_A1 False", "REVISIONTEF True" }, ((PropertyBag)dso.GetPropertyTable()).Properties
                    .Select(p => p.Name + " " + p.Attributes.OfType<BrowsableAttribute>().Single().Browsable));
            }
        }
    }
}
