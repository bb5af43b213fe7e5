using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// A binary input or output channel of a hardware module type:
    /// <code>&lt;Channel id="GUID" name="BI1" description="..." internalTypeName="X110.BI1" direction="Input" /&gt;</code>
    /// </summary>
    public class ChannelType : TypeObject, IChannelType
    {
        private readonly SignalDirection direction;

        /// <summary>
        /// Reads a channel element.
        /// </summary>
        /// <param name="element">Channel element</param>
        public ChannelType(XmlElement element)
            : base(element)
        {
            direction = ReadDirection(element);
        }

        /// <summary>Direction of the channel.</summary>
        public SignalDirection Direction
        {
            get { return direction; }
        }
    }
}
