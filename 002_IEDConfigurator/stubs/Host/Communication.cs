// Stands in for the PCM engineering framework (host): the description of the communication protocols
// and ports an object type's devices support (IPCMCommunicationMode_v2).

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
    /// <summary>
    /// CPF is its only member and has value 0, so default(FileTransferType) and any unset field of
    /// this type are CPF.
    /// </summary>
    public enum FileTransferType
    {
        CPF
    }

    public enum ParameterAccessType
    {
        /// <summary>
        /// BROWSING is its only member and has value 0, so it is also the enum's default value.
        /// </summary>
        BROWSING
    }

    public interface IPCMCommunicationMode_v2
    {
        /// <summary>
        /// Each protocol definition carries its own ports, so all port data is reached through this
        /// array.
        /// </summary>
        PCMProtocolDefinition_v2[] SupportedProtocols { get; }
    }

    /// <summary>A communication port of a device.</summary>
    public class PCMCommunicationPortDefinition_v2
    {
        public PCMCommunicationPortDefinition_v2(string name, bool isDefault)
        {
            // The constructor stores both values as given, without checks; null or empty names are
            // accepted.
            Name = name;
            IsDefault = isDefault;
        }

        public string Name { get; private set; }

        public bool IsDefault { get; private set; }
    }

    /// <summary>An IEC 61850 (IP) port of a device.</summary>
    public class PCMIEC61850CommunicationPortDefinition_v2 : PCMCommunicationPortDefinition_v2
    {
        /// <summary>
        /// The base takes name and default flag; this subclass adds the IP address data.
        /// </summary>
        public PCMIEC61850CommunicationPortDefinition_v2(string name, bool isDefault, string defaultIPAddress, bool ipAddressEditable,
            string description, bool isFrontPort, string ipAddressParameter)
            : base(name, isDefault)
        {
            DefaultIPAddress = defaultIPAddress;
            IPAddressEditable = ipAddressEditable;
            Description = description;
            IsFrontPort = isFrontPort;
            IPAddressParameter = ipAddressParameter;
        }

        public string DefaultIPAddress { get; private set; }

        public bool IPAddressEditable { get; private set; }

        public string Description { get; private set; }

        public bool IsFrontPort { get; private set; }

        /// <summary>Native name of the parameter holding the port's IP address.</summary>
        public string IPAddressParameter { get; private set; }
    }

    /// <summary>A protocol a device supports, with its ports.</summary>
    public class PCMProtocolDefinition_v2
    {
        /// <summary>
        /// Values are kept as given; the ports array is stored by reference, so later changes to
        /// the caller's array show through Ports.
        /// </summary>
        public PCMProtocolDefinition_v2(string name, int priority, string version, FileTransferType fileTransferType,
            ParameterAccessType parameterAccessType, PCMCommunicationPortDefinition_v2[] ports, bool isDefault, int defaultPortIndex)
        {
            Name = name;
            Priority = priority;
            Version = version;
            FileTransferType = fileTransferType;
            ParameterAccessType = parameterAccessType;
            Ports = ports;
            IsDefault = isDefault;
            DefaultPortIndex = defaultPortIndex;
        }

        public string Name { get; private set; }

        public int Priority { get; private set; }

        public string Version { get; private set; }

        public FileTransferType FileTransferType { get; private set; }

        public ParameterAccessType ParameterAccessType { get; private set; }

        /// <summary>
        /// Entries are typed as the base port class, so a caller needs a type test to reach the IP
        /// data of PCMIEC61850CommunicationPortDefinition_v2 entries.
        /// </summary>
        public PCMCommunicationPortDefinition_v2[] Ports { get; private set; }

        public bool IsDefault { get; private set; }

        /// <summary>
        /// Only the constructor writes this value, and it does not check it against the length of
        /// Ports.
        /// </summary>
        public int DefaultPortIndex { get; private set; }
    }
}
