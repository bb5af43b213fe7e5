// Stands in for the PCM engineering framework (host): the enumerations of its data model.

namespace DRAVEVIO.PCM.Data.EnumTypes
{
    /// <summary>The structures (trees) a project holds.</summary>
    public enum DataStructureType
    {
        PROJECT,
        PlantStructure,
        PCMIED,
        PCMLN,
        P7nStructure,
        AccessDevice,
        Component
    }

    /// <summary>The kind of a data object (node) in a structure.</summary>
    public enum DataStructureObjectType
    {
        CONTAINER = 100,
        PlantStructure = 110,
        Substation = 120,
        VoltageLevel = 130,
        Bay = 140,
        IedBus = 200,
        IEC61850Subnetwork = 210,
        Device = 400,
        IED = 410,
        Function = 500,
        ApplicationFunction = 510,
        mftLN = 520,
        Logical_node_for_APP = 530
    }
}
