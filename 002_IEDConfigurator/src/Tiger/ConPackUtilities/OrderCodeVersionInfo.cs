namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// What the version letter of an order code stands for: the connectivity package version
    /// (the folder under Application Designs) and the IED version.
    /// </summary>
    public class OrderCodeVersionInfo
    {
        private string conPackVersion;
        private string iedVersion;

        /// <summary>
        /// Creates the version info of one order code version letter.
        /// </summary>
        /// <param name="conPackVersion">Connectivity package version, e.g. "3.0"</param>
        /// <param name="iedVersion">IED version, e.g. "3.0"</param>
        public OrderCodeVersionInfo(string conPackVersion, string iedVersion)
        {
            this.conPackVersion = conPackVersion;
            this.iedVersion = iedVersion;
        }

        /// <summary>Connectivity package version: the application design folder of the IED.</summary>
        public string ConPack_Version
        {
            get { return conPackVersion; }
        }

        /// <summary>Version of the IED.</summary>
        public string IED_Version
        {
            get { return iedVersion; }
        }
    }
}
