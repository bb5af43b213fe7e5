using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// The function type of a hardware module type (its functionType attribute, e.g. "BinaryIO").
    /// </summary>
    public class HardwareModuleFunctionType : IHardwareModuleFunctionType
    {
        private readonly string name;

        /// <summary>
        /// Creates the function type.
        /// </summary>
        /// <param name="name">Name of the function type</param>
        public HardwareModuleFunctionType(string name)
        {
            this.name = name;
        }

        /// <summary>Name of the function type.</summary>
        public string Name
        {
            get { return name; }
        }
    }
}
