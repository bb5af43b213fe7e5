// Stands in for the PCM engineering framework (host): localization interfaces of object types, and the
// framework's globalized object, whose property descriptors take their display names from resources.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    /// <summary>Symbol standard of the texts.</summary>
    public enum Terminology
    {
        IEC,
        ANSI,
        IEC_61850
    }

    /// <summary>A culture together with the symbol standard its texts use.</summary>
    public class PCMCultureInfo
    {
        public PCMCultureInfo(Terminology terminology, CultureInfo cultureInfo)
        {
            Terminology = terminology;
            CultureInfo = cultureInfo;
        }

        public Terminology Terminology { get; private set; }

        public CultureInfo CultureInfo { get; private set; }

        public override string ToString()
        {
            return CultureInfo.Name + "/" + Terminology;
        }
    }

    public interface IPCMLocalization
    {
        string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard);
    }

    public interface IPCMLocalization_v2 : IPCMLocalization
    {
        List<PCMCultureInfo> GetSupportedCultures();
    }

    public interface IPCMLocalization_v3 : IPCMLocalization_v2
    {
        string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard, IPCMNavigatorStructureObject iedNso);

        List<PCMCultureInfo> GetSupportedCultures(IPCMNavigatorStructureObject iedNso);
    }
}

namespace DRAVEVIO.PCM.ObjectTypes
{
    /// <summary>Names the resource key of a property's display name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        public GlobalizedPropertyAttribute(string name)
        {
            Name = name;
        }

        /// <summary>Resource key of the display name.</summary>
        public string Name { get; private set; }

        /// <summary>The resource table (.resx) the key is in.</summary>
        public string Table { get; set; }
    }

    /// <summary>
    /// An object whose properties show with localized names: GetProperties() gives the object's property
    /// descriptors, each with the display name the GlobalizedProperty key has in the resource manager.
    /// </summary>
    public class GlobalizedObject
    {
        private readonly ResourceManager resourceManager;

        public GlobalizedObject(ResourceManager resourceManager)
        {
            this.resourceManager = resourceManager;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection own = TypeDescriptor.GetProperties(this, true);
            PropertyDescriptor[] globalized = new PropertyDescriptor[own.Count];
            for (int i = 0; i < own.Count; i++)
                globalized[i] = new GlobalizedPropertyDescriptor(own[i], resourceManager);
            return new PropertyDescriptorCollection(globalized);
        }

        private class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor inner;
            private readonly string displayName;

            public GlobalizedPropertyDescriptor(PropertyDescriptor inner, ResourceManager resourceManager)
                : base(inner)
            {
                this.inner = inner;
                displayName = inner.DisplayName;
                GlobalizedPropertyAttribute key = (GlobalizedPropertyAttribute)inner.Attributes[typeof(GlobalizedPropertyAttribute)];
                if (key != null && resourceManager != null)
                {
                    try
                    {
                        string text = resourceManager.GetString(key.Name);
                        if (!string.IsNullOrEmpty(text))
                            displayName = text;
                    }
                    catch (MissingManifestResourceException)
                    {
                        // no resources: the property's own name stays
                    }
                }
            }

            public override string DisplayName
            {
                get { return displayName; }
            }

            public override Type ComponentType
            {
                get { return inner.ComponentType; }
            }

            public override bool IsReadOnly
            {
                get { return inner.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return inner.PropertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return inner.CanResetValue(component);
            }

            public override object GetValue(object component)
            {
                return inner.GetValue(component);
            }

            public override void ResetValue(object component)
            {
                inner.ResetValue(component);
            }

            public override void SetValue(object component, object value)
            {
                inner.SetValue(component, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return inner.ShouldSerializeValue(component);
            }
        }
    }
}
