using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// A housing type with its slots:
    /// <code>
    /// &lt;HousingType name="H4U" description="..." numberOfSlots="3"&gt;
    ///   &lt;Slot position="1" hwModuleType="BIO0005" /&gt;
    /// &lt;/HousingType&gt;
    /// </code>
    /// The module types of the housing are those its slots allow.
    /// </summary>
    public class HousingType : IHousingType
    {
        private readonly string name;
        private readonly string description;
        private readonly int numberOfSlots;
        private readonly IHardwareModuleType[] moduleTypes;
        private readonly ISlotConfigurationDescriptor[] validConfigurations;

        /// <summary>
        /// Reads a housing type element.
        /// </summary>
        /// <param name="element">HousingType element</param>
        /// <param name="hardwareModuleTypes">The hardware module types by internal type name</param>
        public HousingType(XmlElement element, IDictionary hardwareModuleTypes)
        {
            name = element.GetAttribute("name");
            description = element.GetAttribute("description");
            numberOfSlots = element.HasAttribute("numberOfSlots") ? XmlConvert.ToInt32(element.GetAttribute("numberOfSlots")) : 0;

            List<IHardwareModuleType> modules = new List<IHardwareModuleType>();
            List<ISlotConfigurationDescriptor> slots = new List<ISlotConfigurationDescriptor>();
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement slot = node as XmlElement;
                if (slot == null || slot.LocalName != "Slot")
                    continue;
                string moduleName = slot.GetAttribute("hwModuleType");
                slots.Add(new SlotConfigurationDescriptor(moduleName, XmlConvert.ToInt32(slot.GetAttribute("position"))));
                IHardwareModuleType module = hardwareModuleTypes[moduleName] as IHardwareModuleType;
                if (module != null && !modules.Contains(module))
                    modules.Add(module);
            }
            moduleTypes = modules.ToArray();
            validConfigurations = slots.ToArray();
        }

        /// <summary>Name of the housing.</summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>Description of the housing.</summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>Number of module slots.</summary>
        public int NumberOfSlots
        {
            get { return numberOfSlots; }
        }

        /// <summary>Hardware module types the slots allow.</summary>
        public IHardwareModuleType[] ModuleTypes
        {
            get { return moduleTypes; }
        }

        /// <summary>The module type allowed in each slot.</summary>
        public ISlotConfigurationDescriptor[] ValidHousingConfigurations
        {
            get { return validConfigurations; }
        }
    }
}
