using System;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// What every CDS type object of the device type data has, read from the attributes
    /// id (GUID), name, description and internalTypeName of its element.
    /// </summary>
    public class TypeObject : ITypeObject
    {
        private readonly Guid typeObjectId;
        private readonly string name;
        private string description;
        private readonly string internalTypeName;

        /// <summary>
        /// Reads the common attributes of a type data element.
        /// </summary>
        /// <param name="element">Type data element</param>
        public TypeObject(XmlElement element)
        {
            string id = element.GetAttribute("id");
            typeObjectId = id == "" ? Guid.Empty : new Guid(id);
            name = element.GetAttribute("name");
            description = element.GetAttribute("description");
            internalTypeName = element.HasAttribute("internalTypeName") ? element.GetAttribute("internalTypeName") : name;
        }

        /// <summary>Id of the type object.</summary>
        public Guid TypeObjectId
        {
            get { return typeObjectId; }
        }

        /// <summary>Name of the type object.</summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>Description of the type object.</summary>
        public string Description
        {
            get { return description; }
            protected set { description = value; }
        }

        /// <summary>Internal type name of the type object.</summary>
        public string InternalTypeName
        {
            get { return internalTypeName; }
        }

        /// <summary>
        /// Reads a signal direction attribute ("Input" or "Output").
        /// </summary>
        protected static SignalDirection ReadDirection(XmlElement element)
        {
            return (SignalDirection)Enum.Parse(typeof(SignalDirection), element.GetAttribute("direction"), true);
        }

        /// <summary>
        /// Reads a boolean attribute, the default when it is missing.
        /// </summary>
        protected static bool ReadBool(XmlElement element, string attribute, bool defaultValue)
        {
            return element.HasAttribute(attribute) ? XmlConvert.ToBoolean(element.GetAttribute(attribute)) : defaultValue;
        }
    }
}
