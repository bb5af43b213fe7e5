// Stands in for the PCM engineering framework (host): the project loader. PCMProject.Load(xmlFile) reads
// a small project file and returns the kernel holding the project in memory. Format:
//
//   <project name="Demo">                           name: project name (default: the file's name)
//     <kernel productId="PCM600" debugMode="false" frameVersion="2.8"
//             dataLocation="data" showWizards="false"/>
//         all optional; defaults: PCM600, false, 2.8, the project file's folder, false;
//         a relative dataLocation is relative to the project file's folder.
//     <objectType name="IEC61850 Subnetwork" kind="IEC61850Subnetwork">
//         registers a plain object type (name + DataStructureObjectType) that CreateObject can create;
//         its <property> children are given to every object of the type (created or loaded).
//     </objectType>
//     <structure type="PlantStructure" active="true" caption="Plant" kind="PlantStructure">
//         type: a DataStructureType; active: the navigator's ActiveStructure (default: the first structure);
//         caption/kind/<property>: of the structure's root (default: the type's name, CONTAINER).
//       <object id="ied1" type="REF615" kind="IED" caption="REF615_1" guid="..." selected="true">
//           type: object type name; kind: DataStructureObjectType (default: the kind of the registered or
//           declared type of that name); caption: default the type name; guid: default a new one;
//           id: to put the same object into another structure with <object ref="ied1">;
//           selected: the structure's SelectedObject. Child <object>s are the node's children.
//         <property name="OrderCode" value="HBFAEAEANBA1BNN1XD"/>
//         <property name="FunctionID" table="DRAVEVIOParameterDataPropertyTable" value="PHLPTOC1_1"/>
//             table: default "Default"; value: unset if missing; default: the spec's default value;
//             type: .NET type name of the value (default System.String); browsable: true/false.
//       </object>
//     </structure>
//     <structure type="PCMIED"> <object ref="ied1"/> </structure>
//   </project>
//
// Every DataStructureType has a structure (empty unless the file fills it). Object types of the plug-ins
// are registered on the returned kernel by the host (PCMKernel.RegisterObjectType); a node resolves its
// object type by name whenever it is asked, so the file may hold objects of types registered later.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces.Implementations
{
    public static class PCMProject
    {
        public static PCMKernel Load(string xmlFile)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(xmlFile);
            XmlElement project = document.DocumentElement;
            if (project.Name != "project")
                throw Error(project, "the root element must be <project>");

            string folder = Path.GetDirectoryName(Path.GetFullPath(xmlFile));
            XmlElement settings = (XmlElement)project.SelectSingleNode("kernel");
            string dataLocation = Attribute(settings, "dataLocation", folder);
            PCMKernel kernel = new PCMKernel(
                Attribute(settings, "productId", "PCM600"),
                XmlConvert.ToBoolean(Attribute(settings, "debugMode", "false")),
                new Version(Attribute(settings, "frameVersion", "2.8")),
                Path.Combine(folder, dataLocation),
                Attribute(project, "name", Path.GetFileNameWithoutExtension(xmlFile)));
            ((PCMUserManagement)kernel.GetToolDescriptorInstance("UMS")).ShowWizards =
                XmlConvert.ToBoolean(Attribute(settings, "showWizards", "false"));

            Loader loader = new Loader(kernel);
            foreach (XmlElement objectType in project.SelectNodes("objectType"))
                loader.DeclareObjectType(objectType);
            PCMNavigatorStructure first = null;
            PCMNavigatorStructure active = null;
            foreach (XmlElement structure in project.SelectNodes("structure"))
            {
                PCMNavigatorStructure built = loader.BuildStructure(structure);
                if (first == null)
                    first = built;
                if (XmlConvert.ToBoolean(Attribute(structure, "active", "false")))
                    active = built;
            }
            if (first != null)
                ((PCMNavigator)kernel.Navigator).ActiveStructure = active ?? first;
            return kernel;
        }

        private class Loader
        {
            private readonly PCMKernel kernel;
            private readonly Dictionary<string, DataStructureObject> objectsById = new Dictionary<string, DataStructureObject>();

            public Loader(PCMKernel kernel)
            {
                this.kernel = kernel;
            }

            public void DeclareObjectType(XmlElement element)
            {
                string name = Required(element, "name");
                DataStructureObjectType kind = ParseKind(element, Required(element, "kind"));
                kernel.RegisterObjectType(name, new PlainObjectType(name, kind));
                foreach (XmlElement property in element.SelectNodes("property"))
                    kernel.DefineProperty(name, Attribute(property, "table", DataStructureObject.DefaultTable), Spec(property));
            }

            public PCMNavigatorStructure BuildStructure(XmlElement element)
            {
                DataStructureType type = (DataStructureType)Parse(element, typeof(DataStructureType), Required(element, "type"));
                PCMNavigatorStructure structure = (PCMNavigatorStructure)kernel.Navigator.GetStructure(type);
                DataStructureObject rootObject = new DataStructureObject(type.ToString(),
                    element.HasAttribute("kind") ? ParseKind(element, element.GetAttribute("kind")) : DataStructureObjectType.CONTAINER);
                rootObject.Caption = Attribute(element, "caption", type.ToString());
                SetProperties(rootObject, element);
                PCMNavigatorStructureObject root = structure.SetRoot(rootObject);
                foreach (XmlElement child in element.SelectNodes("object"))
                    AddObject(structure, root, child);
                return structure;
            }

            private void AddObject(PCMNavigatorStructure structure, PCMNavigatorStructureObject parent, XmlElement element)
            {
                DataStructureObject dso;
                if (element.HasAttribute("ref"))
                {
                    if (!objectsById.TryGetValue(element.GetAttribute("ref"), out dso))
                        throw Error(element, "ref '" + element.GetAttribute("ref") + "' names no earlier object id");
                }
                else
                {
                    string typeName = Required(element, "type");
                    dso = new DataStructureObject(typeName, Kind(element, typeName),
                        element.HasAttribute("guid") ? new Guid(element.GetAttribute("guid")) : Guid.NewGuid());
                    dso.Caption = Attribute(element, "caption", typeName);
                    kernel.AddDefinedProperties(dso);
                    if (element.HasAttribute("id"))
                    {
                        if (objectsById.ContainsKey(element.GetAttribute("id")))
                            throw Error(element, "id '" + element.GetAttribute("id") + "' is used twice");
                        objectsById.Add(element.GetAttribute("id"), dso);
                    }
                }
                SetProperties(dso, element);

                PCMNavigatorStructureObject node = structure.Add(dso, parent);
                if (XmlConvert.ToBoolean(Attribute(element, "selected", "false")))
                    structure.SelectedObject = node;
                foreach (XmlElement child in element.SelectNodes("object"))
                    AddObject(structure, node, child);
            }

            private DataStructureObjectType Kind(XmlElement element, string typeName)
            {
                if (element.HasAttribute("kind"))
                    return ParseKind(element, element.GetAttribute("kind"));
                IPCMObjectType registered = kernel.GetObjectTypeDescriptorInstance(typeName);
                if (registered != null)
                    return registered.Type;
                throw Error(element, "object of type '" + typeName + "' needs a kind (the type is not declared)");
            }

            private void SetProperties(DataStructureObject dso, XmlElement element)
            {
                foreach (XmlElement property in element.SelectNodes("property"))
                {
                    string name = Required(property, "name");
                    string table = Attribute(property, "table", DataStructureObject.DefaultTable);
                    PropertySpec spec = dso.FindPropertySpec(name, table);
                    if (spec == null)
                    {
                        spec = Spec(property);
                        dso.CreatePropertySpec(spec, table);
                    }
                    else if (property.HasAttribute("default"))
                    {
                        spec.DefaultValue = Value(property, property.GetAttribute("default"), spec.Type);
                    }
                    if (property.HasAttribute("value"))
                    {
                        Type type = property.HasAttribute("type") ? ResolveType(property) : spec.Type;
                        dso.SetPropertyValue(name, table, Value(property, property.GetAttribute("value"), type));
                    }
                }
            }

            private static PropertySpec Spec(XmlElement property)
            {
                Type type = property.HasAttribute("type") ? ResolveType(property) : typeof(string);
                PropertySpec spec = new PropertySpec(Required(property, "name"), type);
                if (property.HasAttribute("default"))
                    spec.DefaultValue = Value(property, property.GetAttribute("default"), type);
                if (!XmlConvert.ToBoolean(Attribute(property, "browsable", "true")))
                    spec.Attributes = new Attribute[] { BrowsableAttribute.No };
                return spec;
            }

            private static Type ResolveType(XmlElement property)
            {
                string name = property.GetAttribute("type");
                Type type = Type.GetType(name);
                if (type == null)
                {
                    foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(name);
                        if (type != null)
                            break;
                    }
                }
                if (type == null)
                    throw Error(property, "unknown type '" + name + "'");
                return type;
            }

            private static object Value(XmlElement property, string text, Type type)
            {
                try
                {
                    if (type == null || type == typeof(string) || type == typeof(object))
                        return text;
                    if (type.IsEnum)
                        return Enum.Parse(type, text, true);
                    return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    throw Error(property, "'" + text + "' is no " + type.Name + ": " + e.Message);
                }
            }

            private static DataStructureObjectType ParseKind(XmlElement element, string text)
            {
                return (DataStructureObjectType)Parse(element, typeof(DataStructureObjectType), text);
            }

            private static object Parse(XmlElement element, Type enumType, string text)
            {
                try
                {
                    return Enum.Parse(enumType, text, true);
                }
                catch (ArgumentException)
                {
                    throw Error(element, "'" + text + "' is no " + enumType.Name);
                }
            }
        }

        private static string Attribute(XmlElement element, string name, string fallback)
        {
            return element != null && element.HasAttribute(name) ? element.GetAttribute(name) : fallback;
        }

        private static string Required(XmlElement element, string name)
        {
            if (!element.HasAttribute(name))
                throw Error(element, "attribute '" + name + "' is missing");
            return element.GetAttribute(name);
        }

        private static FormatException Error(XmlElement element, string message)
        {
            return new FormatException("Project file, <" + element.Name + ">: " + message + ".");
        }
    }
}
