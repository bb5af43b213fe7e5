using System;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.ObjectTypes.FI.PST
{
    /// <summary>
    /// Type data of one parameter, parsed from its application design element
    /// <code>&lt;commonSA:Parameter name="LD0.PHLPTOC1.StrVal" description="key" dataCategory="MultiGroup" unit="A" /&gt;</code>
    /// name is the native name; dataCategory names the ParameterFunction (Normal when it names none);
    /// a groupNumber attribute (the copies of a multi-group parameter per setting group) makes it a
    /// SettingGroup_Control parameter; description is the resource key of its text (the native name
    /// when missing), looked up in the AD's resources when they are given.
    /// </summary>
    public class ParameterData : IParameterTypeData_v11
    {
        private const string CommonSANamespace = "commonSA.dravevio.com";

        private readonly string cases;
        private readonly string nativeName;
        private readonly ParameterFunction category;
        private readonly string description;
        private string iec61850Name;
        private string format = "";

        /// <summary>
        /// Parses a parameter element.
        /// </summary>
        /// <param name="cases">The element's cases attribute</param>
        /// <param name="parameterXml">Outer XML of the commonSA:Parameter element</param>
        /// <param name="resources">Texts (the AD's ad.resources), may be null</param>
        /// <param name="nso">Node the parameter is read for</param>
        public ParameterData(string cases, string parameterXml, ResourceManager resources, IPCMNavigatorStructureObject nso)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml("<XMLFrag xmlns:commonSA=\"" + CommonSANamespace + "\">" + parameterXml + "</XMLFrag>");
            XmlElement parameter = doc.DocumentElement.FirstChild as XmlElement;
            if (parameter == null || parameter.LocalName != "Parameter")
                throw new ArgumentException("Not a parameter element: " + parameterXml, "parameterXml");

            this.cases = cases;
            nativeName = parameter.GetAttribute("name");
            iec61850Name = nativeName;

            if (parameter.HasAttribute("groupNumber"))
            {
                category = ParameterFunction.SettingGroup_Control;
            }
            else
            {
                category = ParameterFunction.Normal;
                string dataCategory = parameter.GetAttribute("dataCategory");
                foreach (string function in Enum.GetNames(typeof(ParameterFunction)))
                {
                    if (string.Compare(function, dataCategory, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        category = (ParameterFunction)Enum.Parse(typeof(ParameterFunction), function);
                        break;
                    }
                }
            }

            string key = parameter.HasAttribute("description") ? parameter.GetAttribute("description") : nativeName;
            description = key;
            if (resources != null && key != "")
            {
                try
                {
                    string text = resources.GetString(key);
                    if (!string.IsNullOrEmpty(text))
                        description = text;
                }
                catch (MissingManifestResourceException)
                {
                    // no texts: the key stays the description
                }
            }
        }

        /// <summary>Native name of the parameter.</summary>
        public string NativeName
        {
            get { return nativeName; }
        }

        /// <summary>What the parameter is used for.</summary>
        public ParameterFunction Category
        {
            get { return category; }
        }

        /// <summary>IEC 61850 name of the parameter.</summary>
        public string IEC61850Name
        {
            get { return iec61850Name; }
            set { iec61850Name = value; }
        }

        /// <summary>Display format of the value (e.g. "##0.##0.##0.##0" for IP addresses); empty for the default.</summary>
        public string Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>Text of the parameter in the resources' language (its key when there is no text).</summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>The cases the parameter applies to (the element's cases attribute).</summary>
        public string Cases
        {
            get { return cases; }
        }
    }
}
