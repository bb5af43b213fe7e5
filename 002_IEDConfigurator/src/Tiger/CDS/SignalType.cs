using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// A signal of a function block type:
    /// <code>&lt;Signal id="GUID" name="START" description="..." direction="Output" visible="true" quantity="1" /&gt;</code>
    /// </summary>
    public class SignalType : TypeObject, ISignalType
    {
        private readonly SignalDirection direction;
        private readonly bool visibility;
        private readonly int quantity;

        /// <summary>
        /// Reads a signal element.
        /// </summary>
        /// <param name="element">Signal element</param>
        public SignalType(XmlElement element)
            : base(element)
        {
            direction = ReadDirection(element);
            visibility = ReadBool(element, "visible", true);
            quantity = element.HasAttribute("quantity") ? XmlConvert.ToInt32(element.GetAttribute("quantity")) : 1;
        }

        /// <summary>Direction of the signal.</summary>
        public SignalDirection Direction
        {
            get { return direction; }
        }

        /// <summary>Whether the signal is shown to the user.</summary>
        public bool Visibility
        {
            get { return visibility; }
        }

        /// <summary>Number of instances of the signal.</summary>
        public int Quantity
        {
            get { return quantity; }
        }
    }
}
