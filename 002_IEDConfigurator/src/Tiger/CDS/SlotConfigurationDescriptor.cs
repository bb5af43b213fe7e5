using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// A hardware module type allowed in a slot of a housing:
    /// <code>&lt;Slot position="1" hwModuleType="BIO0005" /&gt;</code>
    /// </summary>
    public class SlotConfigurationDescriptor : ISlotConfigurationDescriptor
    {
        private readonly string hwModuleType;
        private readonly int position;

        /// <summary>
        /// Creates the descriptor.
        /// </summary>
        /// <param name="hwModuleType">Internal type name of the hardware module type</param>
        /// <param name="position">Slot position</param>
        public SlotConfigurationDescriptor(string hwModuleType, int position)
        {
            this.hwModuleType = hwModuleType;
            this.position = position;
        }

        /// <summary>Internal type name of the hardware module type.</summary>
        public string HwModuleType
        {
            get { return hwModuleType; }
        }

        /// <summary>Slot position.</summary>
        public int Position
        {
            get { return position; }
        }
    }
}
