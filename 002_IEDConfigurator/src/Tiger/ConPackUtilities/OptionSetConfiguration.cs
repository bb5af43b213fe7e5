namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// One option set of the order-code data: the order codes it applies to and the files it names.
    /// </summary>
    public class OptionSetConfiguration
    {
        private string match;
        private string layoutFile;

        /// <summary>
        /// Creates an option set.
        /// </summary>
        /// <param name="match">Order code pattern; '?' matches any character, a trailing '*' any rest</param>
        /// <param name="layoutFile">ACT layout file of the option set, relative to its application design folder</param>
        public OptionSetConfiguration(string match, string layoutFile)
        {
            this.match = match;
            this.layoutFile = layoutFile;
        }

        /// <summary>ACT layout file of the option set, relative to its application design folder.</summary>
        public string LayoutFile
        {
            get { return layoutFile; }
        }

        /// <summary>
        /// Tells whether an order code belongs to this option set.
        /// </summary>
        /// <param name="orderCode">Order code</param>
        /// <returns>true when the pattern matches the order code</returns>
        public bool Matches(string orderCode)
        {
            if (orderCode == null || match == null)
                return false;
            int i = 0;
            for (; i < match.Length; i++)
            {
                if (match[i] == '*')
                    return true;
                if (i >= orderCode.Length)
                    return false;
                if (match[i] != '?' && char.ToUpperInvariant(match[i]) != char.ToUpperInvariant(orderCode[i]))
                    return false;
            }
            return i == orderCode.Length;
        }
    }
}
