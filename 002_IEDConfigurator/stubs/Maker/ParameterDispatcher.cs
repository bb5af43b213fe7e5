// Stands in for ParameterDispatcher.ParameterDispatcher, the maker's parameter dispatcher through which
// the parameter setting tool reads and writes the parameters of one REF615 IED.

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;

namespace ParameterDispatcher
{
    /// <summary>
    /// Parameter dispatcher of one IED.
    /// </summary>
    public class ParameterDispatcher : IPCMParameterDispatcher
    {
        private readonly IPCMNavigatorStructureObject nso;

        /// <summary>
        /// Creates the dispatcher of an IED.
        /// </summary>
        /// <param name="nso">IED node</param>
        public ParameterDispatcher(IPCMNavigatorStructureObject nso)
        {
            this.nso = nso;
        }

        /// <summary>IED node the dispatcher works on.</summary>
        public IPCMNavigatorStructureObject Nso
        {
            get { return nso; }
        }
    }
}
