using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// A function block type with its signals:
    /// <code>
    /// &lt;FunctionBlockType id="GUID" name="PHLPTOC" internalTypeName="PHLPTOC" systemFunction="false" visible="true"
    ///                    structurePath="Protection/Current" category="Protection" version="1.0"&gt;
    ///   &lt;Signal ... /&gt;
    /// &lt;/FunctionBlockType&gt;
    /// </code>
    /// Its description is the text of its name in the AD's resources.
    /// </summary>
    public class FunctionBlockType : TypeObject, IFunctionBlockType
    {
        private readonly bool isSystemFunction;
        private readonly bool visibility;
        private readonly string structurePath;
        private readonly string categoryName;
        private readonly string version;
        private readonly ISignalType[] signals;

        /// <summary>
        /// Reads a function block type element.
        /// </summary>
        /// <param name="element">FunctionBlockType element</param>
        /// <param name="description">Description text (from the AD's resources)</param>
        public FunctionBlockType(XmlElement element, string description)
            : base(element)
        {
            Description = description;
            isSystemFunction = ReadBool(element, "systemFunction", false);
            visibility = ReadBool(element, "visible", true);
            structurePath = element.GetAttribute("structurePath");
            categoryName = element.GetAttribute("category");
            version = element.GetAttribute("version");

            List<ISignalType> signalList = new List<ISignalType>();
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement signal = node as XmlElement;
                if (signal != null && signal.LocalName == "Signal")
                    signalList.Add(new SignalType(signal));
            }
            signals = signalList.ToArray();
        }

        /// <summary>Whether the function block is a system function.</summary>
        public bool IsSystemFunction
        {
            get { return isSystemFunction; }
        }

        /// <summary>Whether the function block is shown to the user.</summary>
        public bool Visibility
        {
            get { return visibility; }
        }

        /// <summary>Path of the function block in the function structure.</summary>
        public string StructurePath
        {
            get { return structurePath; }
        }

        /// <summary>Category of the function block.</summary>
        public string CategoryName
        {
            get { return categoryName; }
        }

        /// <summary>Version (revision) of the function block.</summary>
        public string Version
        {
            get { return version; }
        }

        /// <summary>Signals of the function block.</summary>
        public ISignalType[] SignalTypeDescriptors
        {
            get { return signals; }
        }
    }
}
