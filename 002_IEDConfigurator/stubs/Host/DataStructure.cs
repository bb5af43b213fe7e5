// Stands in for the PCM engineering framework (host): the data objects of a project and their property
// tables. One data object can sit in several structures (it then has one node in each); its properties
// live in named property tables ("Default" when a call gives no table name). Setting a value of an object
// that sits in a structure calls the PropertyChange hook of its object type (PCMKernel.PropertyValueSet).

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.Data
{
    /// <summary>A data object of the project: its kind and its property tables.</summary>
    public interface IDataStructureObject
    {
        DataStructureObjectType DataStructureObjectType { get; }

        bool HasPropertyTable(string tableName);

        bool HasProperty(string propertyName);

        bool HasProperty(string propertyName, string tableName);

        object GetPropertyValue(string propertyName);

        object GetPropertyValue(string propertyName, string tableName);

        void SetPropertyValue(string propertyName, object value);

        void SetPropertyValue(string propertyName, string tableName, object value);

        /// <summary>The spec of a property of the default table, null if there is none.</summary>
        PropertySpec GetPropertySpec(string propertyName);

        /// <summary>Adds a property to the default table.</summary>
        void CreatePropertySpec(PropertySpec spec);

        void DeletePropertySpec(string propertyName, string tableName);

        /// <summary>The default property table (a PropertyBag).</summary>
        object GetPropertyTable();
    }

    /// <summary>Description of a property: name, type, default value and the attributes it shows with.</summary>
    public class PropertySpec
    {
        public PropertySpec(string name, Type type)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A property needs a name.", "name");
            Name = name;
            Type = type;
            Attributes = new Attribute[] { BrowsableAttribute.Yes };
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }

        public object DefaultValue { get; set; }

        public Attribute[] Attributes { get; set; }

        internal PropertySpec Copy()
        {
            PropertySpec copy = new PropertySpec(Name, Type);
            copy.DefaultValue = DefaultValue;
            copy.Attributes = (Attribute[])Attributes.Clone();
            return copy;
        }
    }

    /// <summary>A property table of a data object: the property specs and the values set.</summary>
    public class PropertyBag
    {
        private readonly List<PropertySpec> properties = new List<PropertySpec>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal PropertyBag(IDataStructureObject owner, string name)
        {
            Owner = owner;
            Name = name;
        }

        public string Name { get; private set; }

        public IDataStructureObject Owner { get; private set; }

        public ReadOnlyCollection<PropertySpec> Properties
        {
            get { return properties.AsReadOnly(); }
        }

        internal PropertySpec Find(string propertyName)
        {
            return properties.Find(p => p.Name == propertyName);
        }

        internal void Add(PropertySpec spec)
        {
            if (Find(spec.Name) != null)
                throw new ArgumentException("Property '" + spec.Name + "' already exists in table '" + Name + "'.");
            properties.Add(spec);
        }

        internal void Remove(string propertyName)
        {
            properties.RemoveAll(p => p.Name == propertyName);
            values.Remove(propertyName);
        }

        internal object GetValue(string propertyName)
        {
            PropertySpec spec = Require(propertyName);
            object value;
            return values.TryGetValue(propertyName, out value) ? value : spec.DefaultValue;
        }

        internal void SetValue(string propertyName, object value)
        {
            Require(propertyName);
            values[propertyName] = value;
        }

        private PropertySpec Require(string propertyName)
        {
            PropertySpec spec = Find(propertyName);
            if (spec == null)
                throw new ArgumentException("Property '" + propertyName + "' does not exist in table '" + Name + "'.");
            return spec;
        }
    }

    /// <summary>The framework's data object.</summary>
    public class DataStructureObject : IDataStructureObject
    {
        public const string DefaultTable = "Default";

        private readonly Dictionary<string, PropertyBag> tables = new Dictionary<string, PropertyBag>();
        private readonly ArrayList dataStructureTypeCollection = new ArrayList();

        public DataStructureObject(string objectTypeName, DataStructureObjectType type)
            : this(objectTypeName, type, Guid.NewGuid())
        {
        }

        public DataStructureObject(string objectTypeName, DataStructureObjectType type, Guid guid)
        {
            ObjectTypeName = objectTypeName;
            DataStructureObjectType = type;
            GuidValue = guid;
            Caption = objectTypeName;
            tables.Add(DefaultTable, new PropertyBag(this, DefaultTable));
        }

        public Guid GuidValue { get; private set; }

        /// <summary>Name of the object type the object was created as.</summary>
        public string ObjectTypeName { get; private set; }

        public string Caption { get; set; }

        public DataStructureObjectType DataStructureObjectType { get; private set; }

        /// <summary>Told of every value set (object, table, property, old value, new value); set by the structure it is put in.</summary>
        internal Action<DataStructureObject, string, string, object, object> PropertyValueSet { get; set; }

        /// <summary>The structures (DataStructureType values) the object sits in.</summary>
        public ArrayList DataStructureTypeCollection
        {
            get { return dataStructureTypeCollection; }
        }

        public bool HasPropertyTable(string tableName)
        {
            return tables.ContainsKey(Normalize(tableName));
        }

        public bool HasProperty(string propertyName)
        {
            return HasProperty(propertyName, DefaultTable);
        }

        public bool HasProperty(string propertyName, string tableName)
        {
            return FindPropertySpec(propertyName, tableName) != null;
        }

        public object GetPropertyValue(string propertyName)
        {
            return GetPropertyValue(propertyName, DefaultTable);
        }

        public object GetPropertyValue(string propertyName, string tableName)
        {
            return Table(tableName).GetValue(propertyName);
        }

        public void SetPropertyValue(string propertyName, object value)
        {
            SetPropertyValue(propertyName, DefaultTable, value);
        }

        /// <summary>
        /// Sets a value; once the object is in a structure, the kernel is told of it (PropertyValueSet),
        /// which calls the PropertyChange hook of the object's type as the framework does for every value set.
        /// </summary>
        public void SetPropertyValue(string propertyName, string tableName, object value)
        {
            PropertyBag table = Table(tableName);
            object oldValue = table.GetValue(propertyName);
            table.SetValue(propertyName, value);
            if (PropertyValueSet != null)
                PropertyValueSet(this, table.Name, propertyName, oldValue, value);
        }

        public PropertySpec GetPropertySpec(string propertyName)
        {
            return tables[DefaultTable].Find(propertyName);
        }

        public void CreatePropertySpec(PropertySpec spec)
        {
            CreatePropertySpec(spec, DefaultTable);
        }

        /// <summary>Adds a property to a table, creating the table if needed.</summary>
        public void CreatePropertySpec(PropertySpec spec, string tableName)
        {
            string name = Normalize(tableName);
            PropertyBag table;
            if (!tables.TryGetValue(name, out table))
            {
                table = new PropertyBag(this, name);
                tables.Add(name, table);
            }
            table.Add(spec);
        }

        public void DeletePropertySpec(string propertyName, string tableName)
        {
            Table(tableName).Remove(propertyName);
        }

        public object GetPropertyTable()
        {
            return tables[DefaultTable];
        }

        public override string ToString()
        {
            return Caption + " (" + DataStructureObjectType + ")";
        }

        /// <summary>The spec of a property of a table, null if there is none.</summary>
        internal PropertySpec FindPropertySpec(string propertyName, string tableName)
        {
            PropertyBag table;
            return tables.TryGetValue(Normalize(tableName), out table) ? table.Find(propertyName) : null;
        }

        internal static string Normalize(string tableName)
        {
            return string.IsNullOrEmpty(tableName) ? DefaultTable : tableName;
        }

        private PropertyBag Table(string tableName)
        {
            PropertyBag table;
            if (!tables.TryGetValue(Normalize(tableName), out table))
                throw new ArgumentException("Property table '" + tableName + "' does not exist on " + this + ".");
            return table;
        }
    }
}
