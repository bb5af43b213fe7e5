using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// A hardware module type with its binary input and output channels:
    /// <code>
    /// &lt;HardwareModuleType id="GUID" name="BIO0005" description="..." internalTypeName="BIO0005" functionType="BinaryIO"
    ///                     variantName="A" type="BIO" logicalNode="XGGIO120" binaryInputsBitmap="bio_bi.png" binaryOutputsBitmap="bio_bo.png"&gt;
    ///   &lt;Channel ... direction="Input" /&gt;
    ///   &lt;Channel ... direction="Output" /&gt;
    /// &lt;/HardwareModuleType&gt;
    /// </code>
    /// logicalNode names the I/O logical node the module serves. Bitmap files are relative to the type
    /// data file; a missing one gives no bitmap.
    /// </summary>
    public class HardwareModuleType : TypeObject, IHardwareModuleType
    {
        private readonly IHardwareModuleFunctionType functionType;
        private readonly string variantName;
        private readonly string type;
        private readonly string logicalNode;
        private readonly Bitmap binaryInputsBitmap;
        private readonly Bitmap binaryOutputsBitmap;
        private readonly IChannelType[] inputChannels;
        private readonly IChannelType[] outputChannels;

        /// <summary>
        /// Reads a hardware module type element.
        /// </summary>
        /// <param name="element">HardwareModuleType element</param>
        /// <param name="typeDataDirectory">Folder of the type data file</param>
        public HardwareModuleType(XmlElement element, string typeDataDirectory)
            : base(element)
        {
            functionType = element.HasAttribute("functionType") ? new HardwareModuleFunctionType(element.GetAttribute("functionType")) : null;
            variantName = element.GetAttribute("variantName");
            type = element.GetAttribute("type");
            logicalNode = element.GetAttribute("logicalNode");
            binaryInputsBitmap = CDSTypeDataDispatcher.LoadBitmap(typeDataDirectory, element.GetAttribute("binaryInputsBitmap"));
            binaryOutputsBitmap = CDSTypeDataDispatcher.LoadBitmap(typeDataDirectory, element.GetAttribute("binaryOutputsBitmap"));

            List<IChannelType> inputs = new List<IChannelType>();
            List<IChannelType> outputs = new List<IChannelType>();
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement channelElement = node as XmlElement;
                if (channelElement == null || channelElement.LocalName != "Channel")
                    continue;
                ChannelType channel = new ChannelType(channelElement);
                if (channel.Direction == SignalDirection.Input)
                    inputs.Add(channel);
                else
                    outputs.Add(channel);
            }
            inputChannels = inputs.ToArray();
            outputChannels = outputs.ToArray();
        }

        /// <summary>Function type of the module, null when the type data names none.</summary>
        public IHardwareModuleFunctionType FunctionType
        {
            get { return functionType; }
        }

        /// <summary>Variant of the module.</summary>
        public string VariantName
        {
            get { return variantName; }
        }

        /// <summary>Type of the module.</summary>
        public string Type
        {
            get { return type; }
        }

        /// <summary>I/O logical node the module serves (e.g. "XGGIO120"), empty when none.</summary>
        public string LogicalNode
        {
            get { return logicalNode; }
        }

        /// <summary>Picture of the module's binary inputs, null when none.</summary>
        public Bitmap HwModuleBitmapBinaryInputs
        {
            get { return binaryInputsBitmap; }
        }

        /// <summary>Picture of the module's binary outputs, null when none.</summary>
        public Bitmap HwModuleBitmapBinaryOutputs
        {
            get { return binaryOutputsBitmap; }
        }

        /// <summary>Binary input channels of the module.</summary>
        public IChannelType[] BinaryInputChannelTypeDescriptors
        {
            get { return inputChannels; }
        }

        /// <summary>Binary output channels of the module.</summary>
        public IChannelType[] BinaryOutputChannelTypeDescriptors
        {
            get { return outputChannels; }
        }
    }
}
